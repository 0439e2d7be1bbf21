using UnityEngine;

namespace PolygonArsenal
{
    public class PolygonLightFade : MonoBehaviour 
    {		
        private Light li;		
        private float initIntensity;	
        [Header("Seconds to dim the light")]
        public float life = 0.2f;
        public bool killAfterLife = true;

        void Start () 
        {
            if (gameObject.GetComponent<Light>()) //Checks for a light component
            {
                li = gameObject.GetComponent<Light>(); //Sets variable li to the object's light component
                initIntensity = li.intensity; //Makes initial light intensity = initial light intensity (really ;D)
            }else{
                print("No light object found on " + gameObject.name);
            }
        }
	
        void Update () { //Every frame...
            if (gameObject.GetComponent<Light>()) 
            {
                // Fades linearly to zero in life seconds. For example, intensity 2 with life 0.2
                // loses 10 per second. The whole GameObject is destroyed at zero unless
                // killAfterLife is false.
                li.intensity -= initIntensity * (Time.deltaTime / life);//light intensity = light intensity - (intensity * deltaTime / life)
                if (killAfterLife && li.intensity <= 0) 
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
