/*
 * An on-screen log view that runs as a single instance. The first DebugConsole to wake registers
 * its handler with LogManager, and any later one destroys its own GameObject. Each message is
 * wrapped in a rich-text color tag chosen by severity and labelled with its source. It is then
 * added to a buffer trimmed to maxLines, and the whole buffer is written back into the Text
 * component.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace aldetor.logging
{
    public class DebugConsole : MonoBehaviour
    {
        public static DebugConsole Instance { get { return instance; } }
        private static DebugConsole instance;

        [SerializeField] private Text textObject;
        [SerializeField] private int maxLines = 0;

        private readonly List<string> textBuffer = new List<string>();

        private void Awake()
        {
            // A duplicate returns before registering, so only one handler receives log messages.
            if (instance != null)
            {
                Destroy(this.gameObject);
                return;
            }
            instance = this;
            LogManager.Instance.RegisterLog(this.LogHandler);
        }
        
        private void LogHandler(LogSeverity __severity, string __source, string __text)
        {
            string prefix = string.Empty;

            if (__severity == LogSeverity.Debug)
            {
                prefix += "<color=#00f4ff>";
            }
            else if (__severity == LogSeverity.Info)
            {
                prefix += "<color=#00ff00>";
            }
            else if (__severity == LogSeverity.Warning)
            {
                prefix += "<color=#ffff00>";
            }
            else if (__severity == LogSeverity.Error)
            {
                prefix += "<color=#ff0000>";
            }

            prefix += "[" + __source + "] " + __text + "</color>";

            logText(prefix);
        }

        private void OnDestroy()
        {
            // Comparing instance IDs stops a destroyed duplicate from clearing the live instance
            // or removing its handler.
            if (instance != null && instance.GetInstanceID() == this.GetInstanceID())
            {
                instance = null;
                LogManager.Instance.UnregisterLog(this.LogHandler);
            }
        }

        private void logText(string _text)
        {
            this.textBuffer.Add(_text);

            // One line is removed for each line added, so a full buffer holds exactly maxLines
            // lines. For example, with maxLines 3 the fourth message pushes out the first. With
            // the default of 0, each message is removed straight after it is added and the text
            // ends up empty.
            if (this.textBuffer.Count > this.maxLines)
            {
                this.textBuffer.RemoveAt(0);
            }

            // The whole buffer is joined again on every message, one line per entry.
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < this.textBuffer.Count; ++i)
            {
                builder.AppendLine(this.textBuffer[i]);
            }

            this.textObject.text = builder.ToString();
        }
    }
}
