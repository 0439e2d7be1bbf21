using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tab of the upgrade menu, as the scene sets it.
/// </summary>
[System.Serializable]
public class IncrementalMenu
{
    public Button button;
    public string title;
    public string description;
    public Sprite icon;
    public GameObject notification;
}
