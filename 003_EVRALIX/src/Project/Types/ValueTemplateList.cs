using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using System;
using System.Collections.Generic;
using System.IO;

namespace EVRALIX.Project.Types
    {
    /// <summary>
    /// The template list is in insertion order, not ID order. Each lookup is a linear scan from the
    /// end.
    /// </summary>
    public class ValueTemplateList : IDSISerializer, IEnumerable<ValueTemplate>, IDSIEmbeddedSerializer
        {
        #region Fields
        static private readonly Int16 FILEVER = 100;
        static private readonly Int16 EmbeddedFILEVER = 100;
        #endregion Fields

        #region Properties
        public List<ValueTemplate> Templates
            {
            get;
            private set;
            } = new List<ValueTemplate>();

        /// <summary>
        /// One more than the highest ID present, or 0 when the list is empty. For example, IDs
        /// {0,4,2} give 5. Gaps left by removed templates are never reused.
        /// </summary>
        private Int32 NextID
            {
            get
                {
                Int32 nextID = 0;
                if (Templates != null)
                    {
                    Int32 index = Templates.Count;
                    while (--index >= 0)
                        {
                        if (Templates[index].ID >= nextID)
                            {
                            nextID = Templates[index].ID + 1;
                            }
                        }
                    }
                return nextID;
                }
            }
        #endregion Properties
        #region Constructors

        public ValueTemplateList() : base()
            {
            }
        #endregion Constructors

        #region File Serialization
        public void Read(ProjectReader reader)
            {
            Int16 fileVersion = reader.ReadInt16();
            reader.ReadList(Templates);
            }
        public Int32 Write(ProjectWriter writer)
            {
            writer.Write(FILEVER);
            Int32 length = writer.WriteList(Templates);
            return 2 + length;
            }
        public void ReadEmbeddedFormat(ProjectReader reader)
            {
            Int16 fileVersion = reader.ReadInt16();
            reader.ReadEmbeddedList(Templates);
            }
        public Int32 WriteEmbeddedFormat(ProjectWriter writer)
            {
            writer.Write(EmbeddedFILEVER);
            Int32 length = writer.WriteEmbeddedList(Templates);
            return 2 + length;
            }
        #endregion
        #region Programming Methods

        /// <summary>
        /// Finds or adds a template definition to the template list
        /// </summary>
        /// <param name="definition">should not be null</param>
        /// <returns></returns>
        public void FindOrAddTemplateByDefinition(ValueTemplate definition)
            {
            bool found = false;

            foreach (ValueTemplate template in Templates)
                {
                if (template.LiteralID.Equals(definition.LiteralID) && template.Name.Equals(definition.Name))
                    {
                    found = true;
                    template.Description = definition.Description;
                    template.Entity = definition.Entity;
                    break;
                    }
                }
            if (!found)
                {
                // The definition's own ID is overwritten, so any ID it carried before is lost.
                definition.ID = NextID;
                Templates.Add(definition);
                }
            return;
            }

        /// <summary>
        /// Finds a template by literal, if it fails to find it creates it and inserts it into the list.
        /// </summary>
        /// <param name="literalID"></param>
        /// <returns></returns>
        public ValueTemplate FindOrAddTemplateByID(String literalID)
            {
            // If value found, return value
            Int32 index = Templates.Count;
            // The scan runs from the end, so when literal IDs repeat the most recently added
            // template wins.
            while (--index >= 0)
                {
                if (Templates[index].LiteralID.Equals(literalID))
                    {
                    return Templates[index];
                    }
                }
            // Need to add item to list
            ValueTemplate template = new ValueTemplate(NextID, literalID, string.Empty);
            Templates.Add(template);
            return template;
            }

        /// <summary>
        /// Finds a value by ID, if it fails to find it creates it and inserts it into the list.
        /// Name only used for create value
        /// </summary>
        /// <param name="literalID"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public ValueTemplate FindOrAddTemplateByIDFillName(String literalID, string name)
            {
            // If value found, return value
            Int32 index = Templates.Count;
            while (--index >= 0)
                {
                if (Templates[index].LiteralID.Equals(literalID))
                    {
                    // An existing match has its name overwritten, even with an empty or different
                    // name.
                    Templates[index].Name = name;
                    return Templates[index];
                    }
                }
            // Need to add item to list
            ValueTemplate template = new ValueTemplate(NextID, literalID, name);
            Templates.Add(template);
            return template;
            }
        public ValueTemplate FindOrAddTemplateByNameFillID(string literalID, string name)
            {
            // If value found, return value
            Int32 index = Templates.Count;
            while (--index >= 0)
                {
                if (Templates[index].Name.Equals(name))
                    {
                    // The match is by name, and the literal ID of the match is overwritten.
                    Templates[index].LiteralID = literalID;
                    return Templates[index];
                    }
                }
            // Need to add item to list
            ValueTemplate template = new ValueTemplate(NextID, literalID, name);
            Templates.Add(template);
            return template;
            }
        public ValueTemplate FindOrAddTemplateByName(string name)
            {
            Int32 index = Templates.Count;
            while (--index >= 0)
                {
                if (Templates[index].Name.Equals(name))
                    {
                    return Templates[index];
                    }
                }
            // Need to add item to list
            ValueTemplate template = new ValueTemplate(NextID, "", name);
            Templates.Add(template);
            return template;
            }
        /// <summary>
        /// finds a value template by looking through the list for the name.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public ValueTemplate FindtemplateByName(string Name)
            {

            Int32 index = Templates.Count;
            while (--index >= 0)
                {
                if (Templates[index].Name.Equals(Name))
                    {
                    return Templates[index];
                    }
                }
            return null;
            }

        /// <summary>
        /// finds a value template by looking through the list for the literalID.
        /// </summary>
        /// <param name="literalID"></param>
        /// <returns></returns>
        public ValueTemplate FindtemplateByLiteralID(string literalID)
            {
            Int32 index = Templates.Count;
            while (--index >= 0)
                {
                if (Templates[index].LiteralID.Equals(literalID))
                    {
                    return Templates[index];
                    }
                }
            return null;
            }

        /// <summary>
        /// finds a value template by looking through the list for the ID. The list is NOT sorted by ID.
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ValueTemplate FindtemplateByID(int ID)
            {
            Int32 index = Templates.Count;
            while (--index >= 0)
                {
                // The list is not sorted by ID, so this is a linear scan.
                if (Templates[index].ID.Equals(ID))
                    {
                    return Templates[index];
                    }
                }
            return null;
            }

        /// <summary>
        /// Returns a list of the item attributes in the list, sorted by name.
        /// </summary>
        public List<ValueTemplate> GetItemAttributes()
            {
            List<ValueTemplate> list = new List<ValueTemplate>();
            // Add templates that are item attributes
            foreach (ValueTemplate template in Templates)
                {
                if (template.Entity.IsItemAttribute())
                    {
                    list.Add(template);
                    }
                }
            // Sort  by name
            list.Sort((t1, t2) => { return Utility.StringUtil.PartialCompare(t1.Name, t2.Name); });
            return list;
            }


        /// <summary>
        /// Returns a list of the test attributes in the list, sorted by name.
        /// </summary>
        /// <returns></returns>
        public List<ValueTemplate> GetTestAttributes()
            {
            List<ValueTemplate> list = new List<ValueTemplate>();
            // Add templates that are test attributes
            foreach (ValueTemplate template in Templates)
                {

                if (template.Entity.IsTestAttribute())
                    {
                    list.Add(template);
                    }
                }
            // Sort  by name
            list.Sort((t1, t2) => { return Utility.StringUtil.PartialCompare(t1.Name, t2.Name); });
            return list;
            }

        /// <summary>
        /// Returns a list of the fault group attributes in the list, sorted by name.
        /// </summary>
        /// <returns></returns>
        public List<ValueTemplate> GetFaultGroupAttributes()
            {
            List<ValueTemplate> list = new List<ValueTemplate>();
            // Add templates that are maintenance attributes
            foreach (ValueTemplate template in Templates)
                {
                if (template.Entity.IsMaintenanceAttribute())
                    {
                    list.Add(template);
                    }
                }
            // Sort  by name
            list.Sort((t1, t2) => { return Utility.StringUtil.PartialCompare(t1.Name, t2.Name); });
            return list;
            }
        #endregion Programming Methods

        #region IEnumerable Members
        public IEnumerator<ValueTemplate> GetEnumerator()
            {
            return Templates.GetEnumerator();
            }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
            return Templates.GetEnumerator();
            }
        IEnumerator<ValueTemplate> IEnumerable<ValueTemplate>.GetEnumerator()
            {
            return Templates.GetEnumerator();
            }
        #endregion IEnumerable Members
        }
    }
