/*
 * Declares shared delegate types, so loaders and requests elsewhere can hand back a bool, bytes,
 * JSON, a GameObject, a Sprite, a string or a Vector3 without each declaring its own. The class
 * holds no state and only groups these signatures.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace ValsaNor
{
    public class CallBackUtil
    {
        public delegate void BoolCallBack(bool value);
        public delegate void BytesCallBack(byte[] bytes);
        public delegate void GameObjectCallBack(GameObject gameObject);
        public delegate void IntegerCallBack(int value);
        public delegate void JsonCallBack(JsonData value);
        public delegate void ObjectCallBack(object value);
        /// <summary>
        /// Carries a success flag next to the payload, so a handler should check success before
        /// reading data.
        /// </summary>
        public delegate void RequestCallBack(bool success, JsonData data);
        public delegate void SimpleCallBack();
        public delegate void SpriteCallBack(Sprite sprite);
        public delegate void StringCallBack(string value);
        public delegate void Vector3CallBack(Vector3 value);
    }
}
