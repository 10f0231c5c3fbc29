/*
 * Runs actions one frame later, from a persistent object that is made on first use. An action
 * queued while the queue is being run waits for the frame after.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace aldetor.util
{
    public class Timer : MonoBehaviour
    {
        private static Timer instance = null;

        public static Timer Instance
        {
            get
            {
                // AddComponent runs Awake, which sets instance.
                if (instance == null)
                {
                    new GameObject("Timer").AddComponent<Timer>();
                }
                return instance;
            }
        }

        private List<Action> nextFrame = new List<Action>();

        private void Awake()
        {
            if (instance != null && instance.GetInstanceID() != GetInstanceID())
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance != null && instance.GetInstanceID() == GetInstanceID())
            {
                instance = null;
            }
        }

        public void OnNextFrame(Action _action)
        {
            nextFrame.Add(_action);
        }

        private void Update()
        {
            List<Action> current = nextFrame;
            nextFrame = new List<Action>();
            for (int i = 0; i < current.Count; i++)
            {
                current[i]();
            }
        }
    }
}
