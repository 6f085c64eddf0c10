/*
 * Static helpers for loading XML from a file or string into a DataSet or DataTable, writing string
 * data to disk, building unique temp file paths, making epoch-millisecond timestamps, and
 * converting between Base64, hex and UTF-8 text. GetTempFileFullPath builds on GetGUIDString,
 * getBinaryFile on ConvertStreamToByteBuffer, and XmlStringToDataTable on XmlStringToDataSet. Most
 * helpers swallow failures and return an empty DataSet, empty string or empty array instead of
 * throwing, so callers cannot tell bad input from empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace WebPrintOCX
{
    public class Tools
    {
         /// <summary>
         /// Parses the file with XmlDocument, then feeds its InnerXml to DataSet.ReadXml. The file
         /// is deleted in the finally block whether or not parsing succeeds, so callers must treat
         /// it as consumed. Any failure yields an empty DataSet.
         /// </summary>
         public static DataSet ConvertXMLFileToDataSet( string  xmlFile)
        {
            
            System.IO.StringReader xmlSR = null;
            XmlTextReader xmlreader = null;
            try
            {
  	           XmlDocument xmldoc = new XmlDocument();
               // A null resolver stops external entities or DTDs referenced by the document from
               // being fetched; the reader below is set the same way.
               xmldoc.XmlResolver = null;
	           xmldoc.Load(xmlFile);
	           DataSet DS = new DataSet();
               xmlSR = new System.IO.StringReader(xmldoc.InnerXml);
               xmlreader = new XmlTextReader(xmlSR);
               xmlreader.XmlResolver = null;
	           DS.ReadXml(xmlreader);	          
	           System.IO.File.Delete(xmlFile);	
               return DS;
             }
            catch (Exception ex)
            {
    	       System.IO.File.Delete(xmlFile);
	           return  new DataSet();	
             }
             finally
             {
               System.IO.File.Delete(xmlFile); 
               if (xmlreader!= null)
               {
                   xmlreader.Close();
               }
             }        
        }

        /// <summary>
        /// Writes fData to fName, overwriting any existing file because of FileMode.Create. Only
        /// IOException is caught and turned into false. Other exceptions, such as
        /// UnauthorizedAccessException, propagate to the caller.
        /// </summary>
        public static bool CreateDataFile(string fName, string fData)
        {
              bool flag = true;
              try
              {
                  FileStream tfileStream = new FileStream(fName, FileMode.Create);
                  using (StreamWriter writer = new StreamWriter(tfileStream))
                  {
                      writer.Write(fData);
                      writer.Close();
                  }
              }
              catch (IOException e)
              {
                  System.Console.WriteLine("An IOException has been thrown!");
                  System.Console.WriteLine(e.ToString());
                  // Blocks until a line is read from the console before false is returned.
                  System.Console.ReadLine();
                  flag = false;
              }
              return flag;
          }

        public static string GetTempFileFullPath(string type)
          {
              // For type "xml" this gives the temp directory, then "FWP-", a new GUID and ".xml".
              // GetTempPath already ends with a directory separator, so plain concatenation forms
              // a valid path.
              return System.IO.Path.GetTempPath() + "FWP-" + GetGUIDString() + "." + type;
          }

        public static string GetUnixTimeStamp()
        {
            System.DateTime time0 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            System.DateTime now = System.DateTime.UtcNow;
            // Milliseconds since the Unix epoch, both times in UTC; a difference of 12.5 ms rounds to 13.
            long num = (long)Math.Round((now - time0).TotalMilliseconds, MidpointRounding.AwayFromZero);
            return num.ToString();            
        }
    
        public static string GetGUIDString()
         {
             return System.Guid.NewGuid().ToString();
         }

         public static string Base64Encode(string  AStr) 
          {
             byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(AStr);
             return Convert.ToBase64String(encbuff);
          }

          /// <summary>
          /// Malformed Base64 returns an empty string rather than throwing.
          /// </summary>
          public static string Base64Decode(string ABase64)
          {
              try
              {
                  byte[] decbuff = Convert.FromBase64String(ABase64);
                  return System.Text.Encoding.UTF8.GetString(decbuff);
              }
              catch (System.Exception ex)
              {
                  return "";
              }
          }

          /// <summary>
          /// Reads two hex digits per byte, so "4869" becomes bytes 0x48 and 0x69, which decode as
          /// "Hi". An odd length or a non-hex digit makes the conversion throw, and the method then
          /// returns an empty string.
          /// </summary>
          public static string HexStringToBinaryString(string hexString)
          {
              try
              {
                  List<byte> list = new List<byte>(hexString.Length / 2);
                  for (int i = 0; i < hexString.Length; i += 2)
                  {
                      list.Add(Convert.ToByte(hexString.Substring(i, 2), 16));
                  }
                  return System.Text.Encoding.UTF8.GetString(list.ToArray());
              }
              catch (System.Exception ex)
              {
                  return "";
              }
          }
    
          /// <summary>
          /// A missing file and a failed read both return an empty array, the same result as an
          /// existing empty file.
          /// </summary>
          public static byte[] getBinaryFile(string filename)
           {
               if (File.Exists(filename))
               {
                   try
                   {
                       using (FileStream ss = File.OpenRead(filename))
                       {
                           byte[] buff = ConvertStreamToByteBuffer(ss);
                           ss.Close();
                           return buff;
                       }
                   }
                   catch (Exception ex)
                   {
                       return new byte[] { };
                   }
               }
               else
               {
                   return new byte[] { };
               }
           }

          /// <summary>
          /// Copies one byte at a time from the stream's current position to its end. The stream is
          /// neither rewound nor closed here.
          /// </summary>
          public static byte[] ConvertStreamToByteBuffer(Stream theStream)
          {
              int b;
              MemoryStream tempStream = new MemoryStream();
              while ((b = theStream.ReadByte()) != -1)
              {
                  tempStream.WriteByte(((byte)b));
              }
              return tempStream.ToArray();
          }

          public static DataTable XmlStringToDataTable(string Xmlstring)
          {
              DataSet ds = XmlStringToDataSet(Xmlstring);
              // Keeps only the first table; XML that produced no tables gives a new, empty
              // DataTable.
              DataTable dt =  ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
              return dt;
          }

          public static DataSet XmlStringToDataSet(string Xmlstring)
          {
              try
              {
                  XmlDocument xmldoc = new XmlDocument();
                  xmldoc.XmlResolver = null;
                  xmldoc.LoadXml(Xmlstring);
                  var xmlReader = XmlReader.Create(new System.IO.StringReader(xmldoc.OuterXml));
                  DataSet ds = new DataSet();
                  ds.ReadXml(xmlReader);
                  return ds;
              }
              catch (System.Exception ex)
              {
                  // Parse errors are shown to the user in a message box, and an empty DataSet is
                  // returned.
                  System.Windows.Forms.MessageBox.Show(ex.Message);
                  return new DataSet();
              }
          }


    }
}
