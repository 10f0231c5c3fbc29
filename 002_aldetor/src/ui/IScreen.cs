/*
 * Base class for every screen component. The controller calls Init, OnShow, OnHide, FadeIn and
 * FadeOut on it and compares screens by the serialized screenId.
 */
using System;
using UnityEngine;

namespace aldetor.ui
{
    public abstract class IScreen : MonoBehaviour
    {
        private AbstractScreenController screenController;

        public AbstractScreenController ScreenController
        {
            get { return screenController; }
        }

        [aldetor.datatypes.UUID]
        [SerializeField]
        private string screenId;

        public abstract void Init(object _data);
        public abstract void OnShow(bool _firstTime);
        public abstract void OnHide(bool _lastTime);

        /// <summary>
        /// Implementations must invoke the callback when they finish, or the controller's command
        /// queue stops.
        /// </summary>
        public abstract void FadeIn(Action _callback);
        public abstract void FadeOut(Action _callback);

        public void SetScreenController(AbstractScreenController _screenController)
        {
            screenController = _screenController;
        }

        public string GetScreenId()
        {
            return screenId;
        }
    }
}
