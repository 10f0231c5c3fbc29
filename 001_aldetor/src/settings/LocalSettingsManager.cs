/*
 * Holds four on/off preferences in one lazily created shared instance, which reads them from a
 * file in the app's persistent data folder when it is first built. Each flag is stored as its
 * negation, so a missing file leaves every option on. Each setter changes one flag and rewrites
 * the whole file. The file holds a version number and then the four flags, in an order that
 * writing and reading must share.
 */
using aldetor.util;
using System.IO;
using UnityEngine;
using aldetor.logging;

namespace aldetor.settings
{
    public class LocalSettingsManager
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(LocalSettingsManager), false);

        private static LocalSettingsManager instance;

        /// <summary>
        /// Stored as "off" so the default false means on; the getters and setters invert the value.
        /// </summary>
        private bool musicOff = false;
        private bool sfxOff = false;
        private bool sleepModeOff = false;
        private bool textsOff = false;

        public LocalSettingsManager()
        {
            load();
        }

        /// <summary>
        /// Created on first access; the constructor reads the file before any getter returns.
        /// </summary>
        public static LocalSettingsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalSettingsManager();
                }
                return instance;
            }
        }

        public bool Music
        {
            get
            {
                return !musicOff;
            }
        }
        public bool SFX
        {
            get
            {
                return !sfxOff;
            }
        }
        public bool SleepMode
        {
            get
            {
                return !sleepModeOff;
            }
        }
        public bool TextsOn
        {
            get
            {
                return !textsOff;
            }
        }

        private string getFileName()
        {
            return Application.persistentDataPath + "/settings.dat";
        }

        /// <summary>
        /// Writes version 1, then the flags in the same order deserialize reads them; changing that
        /// order without changing the version would load older files into the wrong flags.
        /// </summary>
        private void serialize(DataStream _stream)
        {
            _stream.Write(1);
            _stream.Write(musicOff);
            _stream.Write(sfxOff);
            _stream.Write(sleepModeOff);
            _stream.Write(textsOff);
        }

        private void deserialize(DataStream _stream)
        {
            int version = _stream.ReadInt();
            // For any other version the error is logged and the flags keep their current values,
            // which are the all-on defaults during construction.
            if (version == 1)
            {
                musicOff = _stream.ReadBool();
                sfxOff = _stream.ReadBool();
                sleepModeOff = _stream.ReadBool();
                textsOff = _stream.ReadBool();
            }
            else
            {
                log.Err("Unknown data blob version: " + version);
            }
        }

        private void load()
        {
            // No file yet, so the all-on defaults stay.
            if (!File.Exists(getFileName()))
            {
                return;
            }

            byte[] data = File.ReadAllBytes(getFileName());
            MemoryStream ms = new MemoryStream(data);
            DataStream ds = new DataStream(ms);
            deserialize(ds);
        }

        private void save()
        {
            MemoryStream ms = new MemoryStream();
            DataStream ds = new DataStream(ms);

            serialize(ds);

            byte[] data = ms.ToArray();

            // Overwrites the previous file completely.
            File.WriteAllBytes(getFileName(), data);
        }

        public void SetMusic(bool _val)
        {
            // SetMusic(false) stores musicOff = true, so Music then returns false, and the file is
            // rewritten at once.
            musicOff = !_val;
            save();
        }

        public void SetSFX(bool _val)
        {
            sfxOff = !_val;
            save();
        }

        public void SetSleepMode(bool _val)
        {
            sleepModeOff = !_val;
            save();
        }

        public void SetTextsOn(bool _val)
        {
            textsOff = !_val;
            save();
        }
    }
}
