// Host stand-in (not part of the game): a button's click call set in the prefab (Unity's persistent onClick call), for view files:
//   someBtn : Button ClickCall
//     .set clickTarget = ..          (the object whose behaviour has the method)
//     .set clickMethod = SendCode
using UnityEngine;
using UnityEngine.UI;

namespace PlayerHost
{
    public class ClickCall : MonoBehaviour
    {
        public GameObject clickTarget;
        public string clickMethod;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => clickTarget.SendMessage(clickMethod));
        }
    }
}
