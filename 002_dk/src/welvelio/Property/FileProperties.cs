/*
 * Stores properties in an XML file whose root holds Property elements, each with a Key and a Value
 * child. Values read from the file sit in a read table, and Add, Remove and Clear only record
 * pending entries in a change table, where a marker string stands for a removal. Both tables are
 * static and keyed by file name, so every instance for the same file sees the same data and the
 * same pending changes. Get lays the pending entries over the read ones. Flush, or any change when
 * FlushEveryTime is set, rereads the file, merges the pending entries over it and rewrites the
 * whole file in one open stream.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;
using System.IO;
using dk.welvelio.Log;
using dk.dalvilix.Cryptography;
using dk.dalvilix.Util;

namespace dk.welvelio.Property
{
    public class FileProperties : IProperties
    {
        /// <summary>
        /// Also serves as the key into the shared static tables.
        /// </summary>
        string fileName;
        /// <summary>
        /// When set, each Add, Remove and Clear writes the file at once instead of waiting for
        /// Flush.
        /// </summary>
        private bool _FlushEveryTime;
        /// <summary>
        /// When set, Keys, Add, Get, Remove and Clear reread the file first, so Values, Contains
        /// and GetDictionary do too through Keys and Get.
        /// </summary>
        private bool _RefreshEveryTime;

        public bool FlushEveryTime
        {
            set
            {
                _FlushEveryTime = value;
            }
            get
            {
                return _FlushEveryTime;
            }

        }

        public bool RefreshEveryTime
        {
            set
            {
                _RefreshEveryTime = value;
            }
            get
            {
                return _RefreshEveryTime;
            }

        }

        /// <summary>
        /// Kept per file name: every instance for the same file name shares these tables.
        /// </summary>
        private static Hashtable readProps = new Hashtable();
        private static Hashtable changeProps = new Hashtable();
        /// <summary>
        /// Assigning swaps in a new Hashtable object for this file name, which every instance
        /// sharing that name then sees.
        /// </summary>
        private Hashtable readProp { get { return (Hashtable)readProps[fileName]; } set { lock (readProps) readProps[fileName] = value; } }
        private Hashtable changeProp { get { return (Hashtable)changeProps[fileName]; } }

        /// <summary>
        /// The default file takes the application's friendly name without its extension and appends
        /// ".properties" in the base directory; for example, Service.exe uses Service.properties.
        /// </summary>
        public FileProperties()
            : this(
                AppDomain.CurrentDomain.BaseDirectory
                + @"\" + Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName)
                + ".properties", false, false)
        {

        }



        public FileProperties(string fileName)
            : this(fileName, false, false)
        {

        }


        /// <summary>
        /// Stored as a value in the change table, this text marks a pending removal; a real value
        /// equal to this text is also treated as removed.
        /// </summary>
        string removeElementDefinitionString = "***Removes the element with the specified key***";
        string rootElementName = "Properties";
        string elementName = "Property";
        string keyName = "Key";
        string valueName = "Value";

        public FileProperties(string fileName, bool flushEveryTime, bool refreshEveryTime)
        {
    
       		this.fileName=fileName;
            _FlushEveryTime = flushEveryTime;
            _RefreshEveryTime = refreshEveryTime;
            lock (readProps)
            {
                // Tables are created only for the first instance of a file name; later instances
                // share them, including changes not yet flushed.
                if (!changeProps.ContainsKey(fileName))
                {
                    readProps[fileName] = new Hashtable();
                    changeProps[fileName] = new Hashtable();
                }
            }
            // Loads the file into the shared read table at once, replacing what any other instance
            // last read for this file.
            RefreshReadProperties();

			// Prepares CryptUtils, which Add with encrypt and Get rely on.
			CryptUtils.InitCryptUtils("CRYPT_PASSPHRASE_PLACEHOLDER");

        }


        public object this[object key]
        {
            get
            {
                return this.Get(key);
            }
            set
            {
                this.Add(key, value);
            }
        }

        /// <summary>
        /// Merges file keys that have no pending entry with pending keys that are not removal
        /// markers. Example: the file holds A and B, and the pending entries are B="x" and
        /// A=marker, so the result is [B]. On an exception, the error is logged and the list built
        /// so far is returned, or null if the failure came before the list was made.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                ArrayList n = null;
                try
                {
                    if (RefreshEveryTime == true)
                    {
                        RefreshReadProperties();

                    }

                    ICollection key1 = readProp.Keys;
                    ICollection key2 = changeProp.Keys;
                    n = new ArrayList();


                    if (readProp.Count > 0)
                    {

                        foreach (String key in key1)
                        {

                            // A key with any pending entry is skipped here, because its pending
                            // value or removal takes precedence.
                            if (changeProp.Count == 0 || (changeProp.Count > 0 && !changeProp.ContainsKey(key)))
                            {

                                n.Add(key);
                            }
                        }
                    }

                    if (changeProp.Count > 0)
                    {
                        foreach (String key in key2)
                        {
                            if (!changeProp[key].Equals(removeElementDefinitionString))
                            {
                                n.Add(key);

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logs.doTryLog("FileProperties.Keys.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);

                }
                return n;
            }
        }


        /// <summary>
        /// Values come in the same order as Keys, and each goes through Get, so text values come
        /// back through MagicDecrypt.
        /// </summary>
        public ICollection Values
        {
            get
            {

                ArrayList returnValue = null;

                try
                {
                    ICollection t = this.Keys;
                    if (t != null)
                    {
                        returnValue = new ArrayList();
                        foreach (String key in t)
                        {

                            returnValue.Add(this.Get(key));

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logs.doTryLog("FileProperties.Values.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                }

                return returnValue;

            }
        }

        /// <summary>
        /// The value goes only into the change table; it reaches the file on Flush or at once when
        /// FlushEveryTime is set. Adding a key again replaces its pending value, including a
        /// pending removal.
        /// </summary>
        public void Add(object key, object value)
        {
            if (this.RefreshEveryTime == true)
            {
                this.RefreshReadProperties();
            }

            lock (changeProp)
            {
                changeProp[key] = value;
            }
			if (this.FlushEveryTime == true) 
 			{
 				this.WriteFileProperties();
			}
		}
	
        /// <summary>
        /// With encrypt set, the value's text is encrypted before it is stored; a null value then
        /// throws in ToString, the failure is only logged and nothing is added.
        /// </summary>
        public void Add(object key, object value, bool encrypt)
        {
        	
        	try
        	{
				
				object _value;      	
				if(encrypt)
				{
					_value = CryptUtils.MagicEncrypt(value.ToString());	
				} else 	
				{
					_value = value;
				}

				this.Add(key, _value);

        	} catch(Exception ex) {
                Logs.doTryLog("FileProperties.Add2.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);

			}
		}



        /// <summary>
        /// Example: a pending "A"="x" is returned over the file's "A"="y", and a pending marker for
        /// "A" gives null. Contains, Values and GetDictionary all go through here, so they see
        /// pending changes too.
        /// </summary>
        public object Get(object key)
        {

            if (this.RefreshEveryTime == true)
            {
                this.RefreshReadProperties();
            }

            // A pending value comes before the one read from the file, and a pending removal hides
            // it. Text values go through MagicDecrypt, pending or read.
            object returnValue = changeProp[key];
            // A key that is absent from the change table, or stored there as null, falls back to
            // the value read from the file.
            if (returnValue == null)
            {
                returnValue = readProp[key];
            }
            if (returnValue != null && returnValue.Equals(removeElementDefinitionString))
            {
                returnValue = null;
            }
            if (returnValue is string)
            {
                returnValue = CryptUtils.MagicDecrypt((string)returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// The key is marked removed rather than deleted, so the file's value stays hidden until a
        /// flush leaves it out of the file.
        /// </summary>
        public void Remove(object key)
        {
            if (this.RefreshEveryTime == true)
            {
                this.RefreshReadProperties();
            }

            lock (changeProp)
            {
                changeProp[key] = removeElementDefinitionString;
            }
			if (this.FlushEveryTime == true) 
 			{
 				this.WriteFileProperties();
			}
        }

        /// <summary>
        /// Drops all pending changes and marks every key read from the file as removed. A key added
        /// since the last read, and not yet flushed, is simply lost. A flush then writes only the
        /// keys another writer put into the file since the last read.
        /// </summary>
        public void Clear()
        {
            if (this.RefreshEveryTime == true)
            {
                this.RefreshReadProperties();
            }

            // Locks the read table before the change table, in the same order
            // BuildPropertyDefinitions uses.
            lock (readProp)
            {
                lock (changeProp)
                {
                    changeProp.Clear();
                    ICollection key = readProp.Keys;

                    if (readProp.Count > 0)
                    {
                        foreach (String keyProp in key)
                        {

                            changeProp[keyProp] = removeElementDefinitionString;

                        }
                    }
                }
            }
			if (this.FlushEveryTime == true)
 			{
 				this.WriteFileProperties();
			}
        }


        public bool Contains(object key)
        {
            bool returnValue = false;

            // True only when Get returns a value, so a key with a pending removal gives false.
            if (this.Get(key) != null)
            {
                returnValue = true;
            }
            return returnValue;
        }

        public void Flush()
        {
            // Writes only when there are pending changes.
            this.WriteFileProperties();
        }

        public void Refresh()
        {
            this.RefreshReadProperties();
        }

        /// <summary>
        /// Builds a new Hashtable of the merged keys with their values from Get; later changes to
        /// the store do not alter it.
        /// </summary>
        public IDictionary GetDictionary()
        {
            Hashtable hashtable = new Hashtable();
            ICollection _keys = this.Keys;
            if (_keys != null)
            {
                foreach (string _key in _keys)
                {

                    hashtable[_key] = this.Get(_key);
                }
            }
            return hashtable;
        }


        /// <summary>
        /// Returns key to text for each entry, so values put in as other types come back as strings
        /// once they have been written and read again. The reader is left open, because disposing
        /// it would close the stream that WriteFileProperties goes on to write.
        /// </summary>
        private Hashtable GetDataFromFile(FileStream fileStream)
        {
            Hashtable newProp = new Hashtable();
            try
            {
                StreamReader sr = new StreamReader(fileStream);
                XmlDocument doc = new XmlDocument();

                // An entry without a Key or Value child is skipped. Text that does not parse is
                // thrown on, so the callers retry and a flush does not write over what it could not
                // read; an empty file holds no entries.
                if (fileStream.Length == 0)
                {
                    return newProp;
                }
                doc.LoadXml(sr.ReadToEnd());

                // Only direct Property children of the root are read; a later duplicate key
                // overwrites an earlier one.
                foreach (XmlNode node in doc.DocumentElement.SelectNodes(this.elementName))
                {

                    XmlNode keyNode = node.SelectSingleNode(this.keyName);
                    XmlNode valNode = node.SelectSingleNode(this.valueName);
                    if (keyNode != null && valNode != null)
                    {
                        newProp[keyNode.InnerText] = valNode.InnerText;
                    }

                }

            }
            catch (Exception ex)
            {

                Logs.doTryLog("FileProperties.GetDataFromFile.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                throw;
            }
            return newProp;
        }

        /// <summary>
        /// If the file is missing or fails to parse on every try, the shared read table becomes
        /// empty.
        /// </summary>
        private void RefreshReadProperties()
        {
            Hashtable newProp = new Hashtable();
            newProp = this.ReadFileProperties();
            lock (readProp)
            {
                readProp = newProp;
            }
        }




        /// <summary>
        /// Makes up to five attempts with no pause between them: n starts at 5 and each failure
        /// lowers it, so the fifth failure ends the loop with an empty table. A missing file ends
        /// it at once. A missing folder raises DirectoryNotFoundException, which is not a
        /// FileNotFoundException, so it uses all five attempts.
        /// </summary>
        private Hashtable ReadFileProperties()
        {

            Hashtable newProp = new Hashtable();

            int n = 5;

            bool shouldTryAgain = true;
            while (shouldTryAgain == true)
            {

                try
                {
                    // FileShare.ReadWrite lets the read go ahead while another instance or process
                    // has the file open for writing.
                    using (FileStream fileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        newProp = this.GetDataFromFile(fileStream);
                        shouldTryAgain = false;

                    }

                }


                catch (FileNotFoundException fex)
                {
                    Logs.doTryLog("FileProperties.ReadFileProperties.FException-->" + fex.Message.ToString(), LogSeverity.Informational);
                    shouldTryAgain = false;
                }
                catch (Exception ex)
                {
                    Logs.doTryLog("FileProperties.ReadFileProperties.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                    n = n - 1;
                    if (n == 0)
                    {
                        shouldTryAgain = false;
                    }
                }
            }
            return newProp;
            
		}

        /// <summary>
        /// Within one open stream, it rereads the file, lays the pending changes over it and
        /// rewrites it from the start, so entries written by others since the last read are kept.
        /// With no pending changes the file is not touched, not even created. It makes up to five
        /// attempts, like ReadFileProperties.
        /// </summary>
        private void WriteFileProperties()
        {

            //If any changes then do the following
            if (changeProp.Count > 0)
            {
                int n = 5;
                bool shouldTryAgain = true;
                while (shouldTryAgain == true)
                {
                    try
                    {
                        // OpenOrCreate creates the file on the first flush; a new file is empty,
                        // which GetDataFromFile reads as having no entries.
                        using (FileStream fileStream = new FileStream(this.fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                        {

                            Hashtable newProp = this.GetDataFromFile(fileStream);

                            // The fresh file contents become the read table before the merge, so
                            // pending changes are laid over the current file rather than an older
                            // read.
                            lock (readProp)
                            {
                                readProp = newProp;
                            }

                            // Reading moved the position to the end; the rewrite must start at
                            // byte 0.
                            fileStream.Position = 0;
                            using (StreamWriter sw = new StreamWriter(fileStream))
                            {
                                sw.BaseStream.Seek(0, SeekOrigin.Begin);
                                StringBuilder strData = new StringBuilder();
                                strData.Append(this.BuildPropertyDefinitions());
                                sw.WriteLine(strData.ToString());
                                sw.Flush();
                                // Truncates after the new text, so shorter content leaves no tail
                                // of old XML behind.
                                fileStream.SetLength(fileStream.Position);
                                shouldTryAgain = false;
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // If the file cannot be opened or parsed, the exception comes before
                        // BuildPropertyDefinitions, so the pending changes remain for the next
                        // attempt or the next flush.
                        Logs.doTryLog("FileProperties.WriteFileProperties.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                        n = n - 1;
                        if (n == 0)
                        {
                            shouldTryAgain = false;
                        }
                    }
                }

            }
        }



        /// <summary>
        /// Builds the same merge as Keys, with file entries that have no pending entry plus pending
        /// entries that are not removals, and then empties the pending table. Example: the file
        /// holds A=1 and B=2, and the pending entries are B=3 and A=marker, so the XML holds only
        /// B=3.
        /// </summary>
        private string BuildPropertyDefinitions()
        {

            string returnString = "";
            XmlDocument doc = null;
            try
            {


                doc = new XmlDocument();
                doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, "", String.Empty));
                doc.AppendChild(doc.CreateElement(String.Empty, this.rootElementName, String.Empty));

                lock (readProp)
                {
                    lock (changeProp)
                    {
                        ICollection keys1 = readProp.Keys;
                        ICollection keys2 = changeProp.Keys;


                        if (readProp.Count > 0)
                        {

                            foreach (String key in keys1)
                            {

                                if (changeProp.Count == 0 || (changeProp.Count > 0 && !changeProp.ContainsKey(key)))
                                {
                                    // File values are written back exactly as read, so encrypted
                                    // values stay encrypted; pending values are written with
                                    // ToString.
                                    this.BuildPropertyDefinitionNode(doc, key, ((string)readProp[key]));
                                }
                            }
                        }

                        if (changeProp.Count > 0)
                        {

                            foreach (String key in keys2)
                            {
                                if (!changeProp[key].Equals(removeElementDefinitionString))
                                {
                                    this.BuildPropertyDefinitionNode(doc, key, changeProp[key].ToString());
                                }
                            }
                            // This empties the pending table for every instance sharing this file
                            // name.
                            changeProp.Clear();
                        }
                    }
                }
                returnString = XmlUtil.FormatXml(doc);


            }
            catch (Exception ex)
            {
                Logs.doTryLog("FileProperties.BuildDataString.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);

            }

            return returnString;
        }

        /// <summary>
        /// Appends a Property element with its Key and Value under the root, which is the
        /// document's second child after the XML declaration.
        /// </summary>
        private void BuildPropertyDefinitionNode(XmlDocument doc, string key, string val)
        {

            XmlNode newNode = doc.ChildNodes.Item(1).AppendChild(doc.CreateElement(String.Empty, this.elementName, String.Empty));


            //key
            XmlElement keyElement = doc.CreateElement(this.keyName);
            keyElement.InnerText = key;
            newNode.AppendChild(keyElement);

            //value
            XmlElement valueElement = doc.CreateElement(this.valueName);
            valueElement.InnerText = val;
            newNode.AppendChild(valueElement);


        }
    }
}
