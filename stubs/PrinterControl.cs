// Stand-in for the label printer: each label it is sent is appended to a file.
using System.IO;

namespace NorthernApex.Evermark.Core
{
    public class PrinterControl
    {
        private readonly string mOutputFile;

        public PrinterControl(string outputFile)
        {
            mOutputFile = outputFile;
        }

        public void SendLabelFormat(string labelFormat)
        {
            File.AppendAllText(mOutputFile, labelFormat + "\r\n");
        }
    }
}
