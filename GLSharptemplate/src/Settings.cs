/*
 * Stores three colors as ARGB integers and a model flag as XML in the per-user application data
 * folder. LoadOptions starts from defaults, uses the file's values when the file exists and parses
 * as this type, then copies them into this object. SaveOptions writes the current fields to the
 * same path.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization; // to serialize

namespace GLSharp_template
{
    public class Settings
    {
        public int FrontHelixColor;
        public int BackHelixColor;
        public int BackGroundColor;
        public bool IsModelStandard;

        /// <summary>
        /// Not public, so XmlSerializer leaves it out of the saved XML.
        /// </summary>
        string OptionsPath = Application.UserAppDataPath + "\\HelixSaverConfig.dat";

        public Settings()
        {
            // Stored as ARGB ints; Color.FromArgb turns them back into colors.
            FrontHelixColor = System.Drawing.Color.Black.ToArgb();
            BackHelixColor = System.Drawing.Color.White.ToArgb();
            BackGroundColor = System.Drawing.Color.FromArgb(40, 40, 40).ToArgb();
            IsModelStandard = true;
        }

        public bool IsOptionFileExisting()
        {
            FileInfo fileInfo = new FileInfo(OptionsPath);
            return fileInfo.Exists;
        }

        public void LoadOptions()
        {
            // Holds the defaults. If the file is missing or has the wrong format, these values
            // overwrite whatever this object held before.
            Settings settingsFromFile = new Settings();

            if (settingsFromFile.IsOptionFileExisting())
            {
                bool needsSave = false;

                // create serializer and text reader
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                StreamReader streamReader = new StreamReader(OptionsPath);
                XmlTextReader xmlReader = new XmlTextReader(streamReader);
                // A null resolver stops the reader from fetching external DTDs or entities named
                // in the file.
                xmlReader.XmlResolver = null;

                // check if the data can be deserialized

                try
                {
                    // Checks only that the root element matches this type. Field contents are read
                    // as the file gives them.
                    if (serializer.CanDeserialize(xmlReader))
                    {
                        settingsFromFile =  (Settings)serializer.Deserialize(xmlReader);
                    }

                    else
                    {
                        // if file is wrong format save anyways
                        needsSave = true;
                    }
                }
                finally
                {
                    xmlReader.Close();
                    streamReader.Close();
                }

                // Runs after both readers are closed, so the file is free to be rewritten with
                // defaults.
                if (needsSave)
                {
                    settingsFromFile.SaveOptions();
                }
            }

            FrontHelixColor = settingsFromFile.FrontHelixColor;
            BackHelixColor = settingsFromFile.BackHelixColor;
            BackGroundColor = settingsFromFile.BackGroundColor;
            IsModelStandard = settingsFromFile.IsModelStandard;
        }

        public void SaveOptions()
        {
            // stream writer und serialiser

            StreamWriter streamWriter = new StreamWriter(OptionsPath);
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(streamWriter, this);
            streamWriter.Close();
        }


    }
}
