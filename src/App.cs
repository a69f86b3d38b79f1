using System;
using System.IO;
using System.Xml.Serialization;

namespace GalriTec.Evermark.UnitMaster
{
    public static class App
    {
        /// <summary>The settings, read at start from Settings.xml beside the program.</summary>
        public static Settings Configuration = Settings.Read();
    }

    public class Settings
    {
        public static readonly string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml");
        private static readonly XmlSerializer Serializer = new(typeof(Settings));

        public string MachineID { get; set; }
        public string MachineCenter { get; set; }
        public int CurrentProductionRun { get; set; }
        /// <summary>Label numbers of the current run's inbound units, comma-separated.</summary>
        public string InboundList { get; set; } = "";
        /// <summary>The server's data file, beside the program unless the path is rooted.</summary>
        public string ServerDataFile { get; set; }
        /// <summary>The file that the label printer writes to, beside the program unless rooted.</summary>
        public string PrinterFile { get; set; }

        public static Settings Read()
        {
            using var stream = File.OpenRead(FileName);
            return (Settings) Serializer.Deserialize(stream);
        }

        public void Write()
        {
            using var stream = File.Create(FileName);
            Serializer.Serialize(stream, this);
        }
    }
}
