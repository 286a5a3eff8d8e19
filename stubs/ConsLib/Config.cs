// Stand-in for ConsLib's XML configuration (see Cns.cs). A file holds <folder>, <file> and
// <string> elements with id, type, info, rootId and envVar attributes; the element's text is the
// path, or the string's value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ConsLib
{
    /// <summary>
    /// A list sorted by id, whose indexer gives null for an unknown id.
    /// </summary>
    public class ConfigList<T> : SortedList<string, T> where T : class
    {
        public new T this[string id]
        {
            get
            {
                T item;
                return TryGetValue(id, out item) ? item : null;
            }
        }
    }

    /// <summary>
    /// A configured folder or file.
    /// </summary>
    public class ConfigPath
    {
        public string id;
        public string type;
        public string info;
        public string rootId;
        public bool isFolder;

        /// <summary>
        /// The element's own part of the path: its envVar variable's value when that is set, else
        /// its text; null when neither is there.
        /// </summary>
        public string path;

        internal Config owner;

        /// <summary>
        /// The full path, joined onto the rootId chain; a relative path without a root is taken
        /// from the current folder. A folder's path ends in a separator.
        /// </summary>
        public string fullPath
        {
            get
            {
                char sep = Path.DirectorySeparatorChar;
                string own = (path ?? Cns.emptyStr).Replace('\\', sep).Replace('/', sep);
                ConfigPath root = rootId == null ? null : owner.getFolderByName(rootId);
                string full;
                if (Path.IsPathRooted(own))
                {
                    full = Path.GetFullPath(own);
                }
                else if (root != null)
                {
                    full = Path.GetFullPath(root.fullPath + own);
                }
                else
                {
                    full = Path.GetFullPath(own.Length > 0 ? own : ".");
                }
                if (isFolder && !full.EndsWith(sep.ToString()))
                {
                    full += sep;
                }
                return full;
            }
        }

        public bool exists
        {
            get { return isFolder ? Directory.Exists(fullPath) : File.Exists(fullPath); }
        }

        public DateTime lastModUtc
        {
            get { return isFolder ? Directory.GetLastWriteTimeUtc(fullPath) : File.GetLastWriteTimeUtc(fullPath); }
        }
    }

    /// <summary>
    /// A configured string.
    /// </summary>
    public class ConfigString
    {
        public string id;
        public string type;
        public string info;
        public string value;
    }

    /// <summary>
    /// The folders, files and strings of one configuration file.
    /// </summary>
    public class Config
    {
        public ConfigList<ConfigPath> folderList = new ConfigList<ConfigPath>();
        public ConfigList<ConfigPath> fileList = new ConfigList<ConfigPath>();
        public ConfigList<ConfigString> stringList = new ConfigList<ConfigString>();

        /// <summary>
        /// Reads the file; a malformed file or a repeated id throws.
        /// </summary>
        public Config(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlElement elt in doc.SelectNodes("//folder | //file | //string"))
            {
                string text = elt.InnerText.Trim();
                string envVar = elt.GetAttribute("envVar");
                string envValue = envVar.Length > 0 ? Environment.GetEnvironmentVariable(envVar) : null;
                string own = !string.IsNullOrEmpty(envValue) ? envValue : (text.Length > 0 ? text : null);
                if (elt.Name == "string")
                {
                    ConfigString str = new ConfigString();
                    str.id = elt.GetAttribute("id");
                    str.type = Cns.getXmlAttribute(elt, "type");
                    str.info = Cns.getXmlAttribute(elt, "info");
                    str.value = own;
                    stringList.Add(str.id, str);
                    continue;
                }
                ConfigPath item = new ConfigPath();
                item.id = elt.GetAttribute("id");
                item.type = Cns.getXmlAttribute(elt, "type");
                item.info = Cns.getXmlAttribute(elt, "info");
                // The usage text writes the attribute both as rootId and as rootid.
                item.rootId = Cns.getXmlAttribute(elt, "rootId") ?? Cns.getXmlAttribute(elt, "rootid");
                item.path = own;
                item.isFolder = elt.Name == "folder";
                item.owner = this;
                (item.isFolder ? folderList : fileList).Add(item.id, item);
            }
        }

        public ConfigPath getFolderByName(string id)
        {
            return folderList[id];
        }

        public ConfigPath getFileByName(string id)
        {
            return fileList[id];
        }

        /// <summary>
        /// Sets a folder's own part of the path; false for an unknown id.
        /// </summary>
        public bool setFolderPathByName(string id, string path)
        {
            ConfigPath folder = folderList[id];
            if (folder == null)
            {
                return false;
            }
            folder.path = path;
            return true;
        }
    }
}
