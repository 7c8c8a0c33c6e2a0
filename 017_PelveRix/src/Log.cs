/*
 * Holds an in-memory tree of log entries under a root item named "log", plus a current item that
 * callers move with PushItem and PopItem. The tree can be written to an XML file and read back.
 * Each Item added through AddItem takes its parent's Log and routes its own Added event to
 * Log.ChildAdded, so additions at any depth reach the Log's AddedItem event. Item.Load rebuilds
 * child items only for the types log, task, assignment and job. Other nodes are kept as raw XML
 * for SaveOptimized to write back, and extra XML attributes round-trip through Attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using com.quadaro.commons;

namespace PelveRix
{
    public class Log
    {
        public delegate void ItemsUpdateHandler(Item item);
        public delegate void ItemsXmlHandler(string xmlText, string xmlParentTag, string xmlLogTag);

        private Item topItem;
        private Item currentItem;

        public event ItemsUpdateHandler AddedItem;

        private DateTime logID = DateTime.Now;

        public Log()
        {
            Init();
        }

        ~Log()
        {
            Clear();
        }

        #region Public Properties
        public Item TopItem
        {
            get { return topItem; }
        }

        public Item CurrentItem
        {
            get { return currentItem; }
            set { currentItem = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only the root is cleared directly; the subtrees it held are just dropped from its list.
        /// TopItem and CurrentItem stay null until Init runs.
        /// </summary>
        public void Clear()
        {
            if (topItem != null)
                topItem.Clear();
            topItem = null;
            
            currentItem = null;
        }

        /// <summary>
        /// The root's Type is left at the enum default, log, so it is written as a "log" element.
        /// Its Added event is wired to ChildAdded, and it becomes the current item.
        /// </summary>
        public void Init()
        {
            topItem = new Item();
            topItem.Name = "log";
            topItem.Description = "Top item for log";
            topItem.Log = this;
            topItem.Added += ChildAdded;
            currentItem = topItem;
        }

        /// <summary>
        /// Nothing is kept on a stack; popping follows Parent links, not push history. For example,
        /// pushing A, a child of the root, then B, a child of A, and then popping makes A current.
        /// </summary>
        public void PushItem(Item newCurrentItem)
        {
            currentItem = newCurrentItem;
        }

        /// <summary>
        /// A null argument means the current item. At the root, whose Parent is never set, the
        /// current item does not move.
        /// </summary>
        public void PopItem(Item curItem)
        {
            if (curItem == null)
                curItem = currentItem;

            if (curItem.Parent != null)
                currentItem = curItem.Parent;
        }

        public void ChildAdded(Item item)
        {
            if (AddedItem != null)
                AddedItem(item);
        }

        public void Load(string path)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                // A missing file leaves the current log untouched. Clear and Init run before
                // parsing, so a file that fails to parse leaves an empty log and the exception is
                // rethrown.
                if (File.Exists(path))
                {
                    Clear();
                    Init();
                    xmlDoc.Load(path);
                    // Takes the first element named "log" anywhere in the document. If there is
                    // none, elem is null and the access below throws into the catch.
                    XmlNodeList nodes = xmlDoc.GetElementsByTagName("log");
                    XmlElement elem = (XmlElement)nodes.Item(0);
                    // TopItem here is the fresh root that Init made after Clear.
                    if (elem.Name == TopItem.Type.ToString())
                        topItem.Load(elem);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Errors are logged and rethrown, so a caller can tell a failed save from a good one.
        /// </summary>
        public void Save(string path)
        {
            XmlWriter xmlWriter = null;
            try
            {

                // If SaveOptimized throws, the catch closes the writer so the file is not left open.
                xmlWriter = XmlWriter.Create(path);
                // The root's date is set to the time of saving, not the time the log started.
                TopItem.DateLogged = DateTime.Now;
                TopItem.SaveOptimized(xmlWriter);
                xmlWriter.Flush();
                xmlWriter.Close();
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                if (xmlWriter != null)
                    xmlWriter.Close();
                throw;
            }
        }
        #endregion

        public class Item
        {
            public event ItemsUpdateHandler Added;

            /// <summary>
            /// The order matters: IsValidType walks from log up to job, so only the first four
            /// members count as structural item types.
            /// </summary>
            public enum Types { log, task, assignment, job, exception, comment, warning, scheduler, item, exceptionJob, completionJob }

            /// <summary>
            /// The match is case-sensitive and limited to log, task, assignment and job. For
            /// example, "job" gives true, while "comment" and "Task" give false.
            /// </summary>
            public static bool IsValidType(string typeValue)
            {
                bool val = false;

                for (Types itemType = Types.log; itemType <= Types.job; itemType++)
                {
                    if (typeValue == itemType.ToString())
                    {
                        val = true;
                        break;
                    }
                }
                return val;
            }

            private Types type;
            private string name;
            private string description;
            private DateTime dateLogged;
            private string priority = "high";
            private Item parent;
            private Log log;
            private List<Item> items = new List<Item>();

            /// <summary>
            /// Holds raw XML fragments, from Load or AddXmlItems, that SaveOptimized writes out
            /// unescaped inside this item's element.
            /// </summary>
            private string associatedXml = "";

            /// <summary>
            /// Keyed by attribute name, so adding a name that is already there replaces its entry.
            /// </summary>
            private Dictionary<string, Attribute> attributes = new Dictionary<string, Attribute>();

            #region Public Structs
            public struct Attribute
            {
                public string name;
                public object value;
            }
            #endregion
            
            #region Public Constructors
            /// <summary>
            /// Type defaults to log, and Name and Description stay null until set.
            /// </summary>
            public Item()
            {
                DateLogged = DateTime.Now;
            }

            public Item(Item.Types itemType, string itemName, string itemDesc)
            {
                this.Type = itemType;
                this.Name = itemName;
                this.Description = itemDesc;
                DateLogged = DateTime.Now;
                Priority = "high";
            }

            public Item(Item.Types itemType, string itemName, string itemDesc, string priority)
            {
                this.Type = itemType;
                this.Name = itemName;
                this.Description = itemDesc;
                DateLogged = DateTime.Now;
                Priority = priority;
            }

            ~Item()
            {
                Clear();
            }
            #endregion

            #region Public Properties
            public DateTime DateLogged
            {
                get { return dateLogged; }
                set { dateLogged = value; }
            }

            public Item Parent
            {
                get { return parent; }
                set { parent = value; }
            }

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public Types Type
            {
                get { return type; }
                set { type = value; }
            }

            public string TypeString
            {
                get { return type.ToString(); }
                // An unknown or differently cased string leaves type unchanged. For example, "Job"
                // does not set job.
                set
                {
                    foreach (Types itemType in Enum.GetValues(typeof(Types)))
                    {
                        if (itemType.ToString() == value)
                        {
                            type = itemType;
                            break;
                        }
                    }
                }
            }

            public string Description
            {
                get { return description; }
                set { description = value; }
            }

            public string Priority
            {
                get { return priority; }
                // Stored in lower case, so "HIGH" becomes "high". A null value throws on ToLower.
                set { priority = value.ToLower(); }
            }

            public Log Log
            {
                get { return log; }
                set { log = value; }
            }

            public List<Item> Items 
            {
                get { return items; }
            }

            public Dictionary<string, Attribute> Attributes 
                { get { return attributes; } }

            #endregion

            #region Public Methods
            /// <summary>
            /// Parent, Log and the handler are set before the child is listed and announced, so a
            /// handler reacting to the addition sees the child already linked into the tree. A null
            /// argument is ignored. Exceptions are logged and shown in a message box, not rethrown.
            /// </summary>
            public void AddItem(Item newItem)
            {
                try
                {
                    if (newItem != null)
                    {
                        newItem.Parent = this;
                        newItem.Log = this.Log;
                        newItem.Added += Log.ChildAdded;
                        items.Add(newItem);

                        Added(newItem);
                    }
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);
                    MessageBox.Show(ex.Message);
                }
            }

            /// <summary>
            /// Adds a comment child for each element named xmlLogTag whose direct parent is named
            /// xmlParentTag. For example,
            /// "&lt;r&gt;&lt;m&gt;hi&lt;/m&gt;&lt;x&gt;&lt;m&gt;no&lt;/m&gt;&lt;/x&gt;&lt;/r&gt;"
            /// with parent "r" and tag "m" adds one comment, "hi". Malformed text adds an exception
            /// item holding the parser message instead.
            /// </summary>
            public void AddXmlItems(string xmlText, string xmlParentTag, string xmlLogTag)
            {
                XmlDocument xmlDoc;
                XmlNodeList nodeList;
                try
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlText);
                    nodeList = xmlDoc.GetElementsByTagName(xmlLogTag);
                    if (nodeList != null)
                        foreach (XmlNode node in nodeList)
                            if ((node.ParentNode != null) &&
                                (node.ParentNode.Name == xmlParentTag))
                            {
                                Item item = new Item();
                                item.Type = Types.comment;
                                item.Name = xmlLogTag;
                                item.Description = node.InnerText;
                                AddItem(item);
                                // Markup inside the node, as in "<b>x</b>", makes InnerXml differ
                                // from InnerText "x", so the raw form is kept. It is stored after
                                // AddItem, so the Added handlers see the item without it.
                                if (node.InnerXml != node.InnerText)
                                    item.associatedXml = node.InnerXml;
                            }
                }
                catch (XmlException ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);
                    Log.Item item = new Log.Item();
                    item.Type = Types.exception;
                    item.Name = "exception";
                    item.Description = ex.Message;
                    AddItem(item);
                }
            }

            /// <summary>
            /// Replaces any attribute already stored under the same name.
            /// </summary>
            public void AddAttribute(string name, object value)
            {
                Attribute attrtibute = new Attribute();
                attrtibute.name = name; attrtibute.value = value;
                attributes[name] = attrtibute;
            }

            /// <summary>
            /// Drops this item's lists and unhooks its Added event from the Log. Children are not
            /// cleared one by one.
            /// </summary>
            public void Clear()
            {
                items.Clear();
                attributes.Clear();
                if (log != null)
                    Added -= log.ChildAdded;
            }

            /// <summary>
            /// The name, description and date attributes are removed from the caller's XmlElement
            /// as they are read, so the loop below sees only the extra attributes. A missing date
            /// keeps the time the item was constructed.
            /// </summary>
            public void Load(XmlElement xmlElement)
            {
                XmlElement childelement = null; XmlAttribute attribute = null; Item item;
                // An element name that matches no type leaves Type as it was, which is log for a
                // freshly constructed Item.
                TypeString = xmlElement.Name;

                attribute = (XmlAttribute)xmlElement.Attributes.GetNamedItem("name");
                if (attribute != null)
                {
                    Name = attribute.Value;
                    xmlElement.Attributes.Remove(attribute);
                    attribute = null;
                }

                attribute = (XmlAttribute)xmlElement.Attributes.GetNamedItem("description");
                if (attribute != null)
                {
                    Description = attribute.Value;
                    xmlElement.Attributes.Remove(attribute);
                    attribute = null;
                }

                attribute = (XmlAttribute)xmlElement.Attributes.GetNamedItem("date");
                if (attribute != null)
                {
                    // DateTime.Parse uses the current culture, as does the ToString in
                    // SaveOptimized, so a file reads back correctly under the culture it was
                    // written in.
                    DateLogged = DateTime.Parse(attribute.Value);
                    xmlElement.Attributes.Remove(attribute);
                    attribute = null;
                }

                foreach (XmlNode node in xmlElement.Attributes)
                {
                    attribute = (XmlAttribute)node;
                    AddAttribute(attribute.Name, attribute.Value);
                }

                foreach (XmlNode node in xmlElement.ChildNodes)
                {
                    // Text, comments and elements of other types are all kept, in order, as raw XML.
                    childelement = node as XmlElement;
                    if (childelement != null && IsValidType(childelement.Name))
                    {
                        item = new Item();
                        // The child is added before it is loaded, so AddedItem fires while its
                        // name, type and description are still empty.
                        AddItem(item);
                        item.Load(childelement);
                    }
                    else
                        this.associatedXml += node.OuterXml;
                }
            }

            /// <summary>
            /// Attributes are written before any content, as XmlWriter requires. Raw XML then comes
            /// before the child items, so "&lt;job&gt;a&lt;task/&gt;b&lt;/job&gt;" is saved back as
            /// a job element holding "ab" followed by its task.
            /// </summary>
            public void SaveOptimized(XmlWriter xmlWriter)
            {
                xmlWriter.WriteStartElement(type.ToString());
                xmlWriter.WriteAttributeString("name", Name);
                xmlWriter.WriteAttributeString("description", Description);
                xmlWriter.WriteAttributeString("date", DateLogged.ToString());
                foreach (Attribute attribute in Attributes.Values)
                    xmlWriter.WriteAttributeString(attribute.name, attribute.value.ToString());
                if (associatedXml != "")
                    xmlWriter.WriteRaw(associatedXml);

                foreach (Item item in items)
                    item.SaveOptimized(xmlWriter);

                xmlWriter.WriteEndElement();
            }
            #endregion
        }
    }
}
