/*
 * Manages a stack of screen instances under one game object, with every push and pop queued and
 * run one at a time. processQueue takes the next command only when none is in progress. Each
 * command's completion callback clears the busy flag, runs the caller's callback and starts the
 * next command, so fades never overlap. Pushing instantiates a prefab, hides but keeps the screen
 * below, and fades the new one in; popping fades out and destroys the top and re-shows the one
 * beneath. Listeners hear of each change through ScreenChanged and ScreenControllerEvents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace aldetor.ui
{
	[DisallowMultipleComponent]
    public abstract class AbstractScreenController : MonoBehaviour
    {
        public ScreenType Type;
        
        /// <summary>
        /// Top of the stack, or null when the stack is empty.
        /// </summary>
        private IScreen currentScreen;
        /// <summary>
        /// True while a command's fade or transition is still running.
        /// </summary>
        private bool isProcessing;
        public int ScreenCount
        {
            get { return screenStack.Count; }
        }

        private readonly Queue<CommandBlob> queuedCommands = new Queue<CommandBlob>();
        private readonly List<ScreenStackEntry> screenStack = new List<ScreenStackEntry>();

        public enum CommandType
        {
            Pop,
            Push,
        }

        public enum ScreenType
        {
            None,
            Tutorial,
            UI_FX,
            Menu
        }
        
        public class CommandBlob
        {
            public CommandType Type;
            public IScreen Prefab;
            public GameObject PrefabReference;
            public object Data;
            public System.Action Callback;
        }

        public event Action ScreenChanged;
        
        private void NotifyScreenChanged()
        {
            if (ScreenChanged != null)
            {
                ScreenChanged();
            }
        }

        private void Start()
        {
        	screenStack.Clear();
        }

        private void FadeOutScreen(IScreen _screen, System.Action _cb)
        {
            if (_screen != null)
            {
                _screen.FadeOut(_cb);
            }
            else
            {
                // With no screen, the callback runs at once, so queue processing can continue
                // synchronously.
                _cb();
            }
        }

        private void FadeInScreen(IScreen _screen, System.Action _cb)
        {
            if (_screen != null)
            {
                _screen.FadeIn(_cb);
            }
            else
            {
                _cb();
            }
        }

        private void processQueue()
        {
            // A command is already running; its completion calls back here to take the next one.
            if (isProcessing)
            {
                return;
            }
            if (queuedCommands.Count > 0)
            {
                isProcessing = true;
                CommandBlob cmd = queuedCommands.Dequeue();
                if (cmd.Type == CommandType.Push)
                {
                    PushScreen_int(cmd.Prefab, cmd.Data, () =>
                    {
                        // This completion is the only place that clears the busy flag, so a screen
                        // whose FadeIn or FadeOut never calls back stalls every later command.
                        isProcessing = false;
                        if (cmd.Callback != null)
                        {
                            cmd.Callback();
                        }
                        processQueue();
                    });
                }

                if (cmd.Type == CommandType.Pop)
                {
                    PopScreen_int(() =>
                    {
                        isProcessing = false;
                        if (cmd.Callback != null)
                        {
                            cmd.Callback();
                        }
                        processQueue();
                    });
                }
            }
        }

        public void PushScreen(IScreen _screenPrefab, object _data = null)
        {
            CommandBlob cmd = new CommandBlob
            {
                Type = CommandType.Push,
                Prefab = _screenPrefab,
                Data = _data,
            };
            queuedCommands.Enqueue(cmd);
            processQueue();
        }

        private void PushScreen_int(IScreen _screenPrefab, object _data, System.Action _next)
        {
            // Pushing the screen already on top is skipped, yet _next still runs so the queue
            // moves on. Screens are matched by id, not by instance.
            if (currentScreen != null && currentScreen.GetScreenId() == _screenPrefab.GetScreenId())
            {
                _next();
                return;
            }
            
            if (currentScreen != null)
            {
                // The covered screen is only hidden, not destroyed, so a later pop can show it
                // again.
                currentScreen.OnHide(false);
            }

            GameObject screen = null;
            screen = Instantiate(_screenPrefab.gameObject, 
                Vector3.zero, Quaternion.identity);
            // Passing false keeps the copy's local transform values when it is parented under this
            // controller.
            screen.transform.SetParent(transform, false);
            screen.transform.localPosition = Vector3.zero;

            IScreen screenInstance = screen.GetComponent<IScreen>();

            // The controller reference is in place before Init runs.
            screenInstance.SetScreenController(this);
            screenInstance.Init(_data);

            currentScreen = screenInstance;

            ScreenStackEntry entry = new ScreenStackEntry
            {
                screen = screenInstance,
                serializedData = null,
                config = _data,
            };

            screenStack.Add(entry);

            // OnShow(true) marks the first showing; a screen revealed again by a pop gets
            // OnShow(false).
            currentScreen.OnShow(true);
            FadeInScreen(currentScreen, () =>
            {
            	NotifyScreenChanged();
            	ScreenControllerEvents.Instance.NotifyPush(currentScreen.GetScreenId());
            	_next();
            });
        }

        public void PopAllScreens()
        {
            // The pop count is fixed from the stack size at this moment, and each pop is queued
            // behind any command already waiting.
            int screenCount = ScreenCount;
            for (int i = 0; i < screenCount; ++i)
            {
                PopScreen();
            }
        }

        public void PopScreen(System.Action _callback = null)
        {
            CommandBlob cmd = new CommandBlob
            {
                Type = CommandType.Pop,
                Prefab = null,
                Data = null,
                Callback = _callback,
            };
            queuedCommands.Enqueue(cmd);
            processQueue();
        }

        private void PopScreen_int(System.Action _next)
        {
            // With an empty stack, currentScreen is null, so the fade is skipped and NotifyPop
            // receives a null id.
            FadeOutScreen(currentScreen, () =>
            {
                string lastScreenId = null;
                if (currentScreen != null)
                {
                    lastScreenId = currentScreen.GetScreenId();
                    
                    currentScreen.OnHide(true);
	                Destroy(currentScreen.gameObject);
	                currentScreen = null;
                }
                
                if (screenStack.Count > 0)
                {
                    screenStack.RemoveAt(screenStack.Count - 1);
                }
                
                if (screenStack.Count > 0)
                {
                    IScreen screen = screenStack[screenStack.Count - 1].screen;

                    // The revealed screen gets no fade-in, only OnShow(false).
                    screen.OnShow(false);
                    currentScreen = screen;
                }
                
                NotifyScreenChanged();
                ScreenControllerEvents.Instance.NotifyPop(lastScreenId);
                
                _next();
            });
        }

        public string GetCurrentScreenId()
        {
            if (currentScreen != null)
            {
                return currentScreen.GetScreenId();				
            }

            return null;
        }
    }
}
