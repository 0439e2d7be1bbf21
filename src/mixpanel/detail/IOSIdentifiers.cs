#if UNITY_IPHONE && EXTERNAL_DEPENDENCIES && USE_IOS_IFA
using UnityEngine.iOS;
#endif

namespace mixpanel.detail {
  public class IOSIdentifiers {

    public static readonly bool MIXPANEL_USE_IOS_IFA_ENABLED =
#if UNITY_IPHONE && EXTERNAL_DEPENDENCIES && USE_IOS_IFA
        true;
#else
        false;
#endif

  }


}
