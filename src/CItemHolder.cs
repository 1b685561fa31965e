/*
 * Builds the item table at construction by deserializing each file in the ItemBank folder as a
 * CItem, keyed by its Name. Every file in the folder is read, whatever its extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace norviNix
{
    public class CItemHolder
    {
        public Dictionary<string, CItem> gItems;
        string m_ItemPath = Game1.fullPath + "\\ItemBank";

        public CItemHolder()
        {
            gItems = new Dictionary<string, CItem>();

            try
            {
                DirectoryInfo itemFiles = new DirectoryInfo(m_ItemPath);
                foreach (FileInfo fInfo in itemFiles.GetFiles())
                {
                    string path = m_ItemPath + "\\" + fInfo.Name;
                    using (Stream myFileStream = File.OpenRead(path))
                    using (XmlReader reader = XmlReader.Create(myFileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        XmlSerializer s = new XmlSerializer(typeof(CItem));
                        CItem t = (CItem)s.Deserialize(reader);

                        // Dictionary.Add throws on a repeated Name. The catch below then stops any
                        // remaining files from loading, and shows the error.
                        gItems.Add(t.Name, t);
                    }
                }
            }
            catch (Exception ex)
            {
                // Items added before the failure stay in gItems; only the stack trace is stored
                // globally.
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
            }
        }
    }
}
