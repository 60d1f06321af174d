/*
 * Loads a DiagML project file in two passes. The first pass walks the DesignData, MaintenanceData,
 * TestData and DiagnosticData sections and only gathers their identifiers into this loader's
 * tables. Along the way it turns string IDs into integers and pairs items with hierarchy groups.
 * The second pass reopens the file and reads the full ProjectData, and it runs only when the first
 * pass reports success. For the whole load the static MainLoader points at this instance, giving a
 * static route to the Get lookups at the end, which scan from the end and return 0, or null for
 * strategies, on no match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using EVRALIX.Xml;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Design;

namespace EVRALIX.Project
{
    /// <summary>
    /// One instance holds the ID tables for a load. LoadProject never clears them, so loading a
    /// second file with the same instance adds to the tables already filled.
    /// </summary>
    class ProjectLoader
    {
        /// <summary>
        /// Set to this loader at the start of LoadProject and back to null at its end, also after a
        /// caught exception. Being static, it holds one loader at a time.
        /// </summary>
        internal static ProjectLoader MainLoader { get; set; }

        /// <summary>
        /// Creates every ID table empty. The sorted tables for objects, ports, functions and
        /// similar IDs get an IDType; the measurement, stimulus, resource, condition and action
        /// tables use the parameterless constructor.
        /// </summary>
        internal ProjectLoader()
        {
            Severities = new List<EndItemSeverity>();
            ItemIDs = new List<IDExt>();
            ItemHierIDs = new List<ID>();
            ParentChildIDs = new List<ParentChildID>();
            SortedObjectIDs = new SortedIDHashList(IDType.Object);
            SortedIoObjectIDs = new SortedIDHashList(IDType.IoObject);
            SortedAnnoObjectIDs = new SortedIDHashList(IDType.Annotation);
            SortedFunctionIDs = new SortedIDHashList(IDType.OutputFunction);
            SortedFailureModeIDs = new SortedIDHashList(IDType.FailureMode);
            SortedNetIDs = new SortedIDHashList(IDType.Net);
            SortedPortIDs = new SortedIDHashList(IDType.Port);
            SortedTestIDs = new SortedIDHashList(IDType.Test);
            SortedTestProcedureIDs = new SortedIDHashList(IDType.Test);
            SortedMeasurementIDs = new SortedIDHashList();
            SortedStimuliIDs = new SortedIDHashList();
            SortedResourceIDs = new SortedIDHashList();
            SortedConditionIDs = new SortedIDHashList();
            SortedActionIDs = new SortedIDHashList();
            SymbolIDs = new List<ID>();
            DocumentViewIDs = new List<ID>();
            SortedMaintenanceProcedureIDs = new SortedIDHashList(IDType.MaintenanceProcedure);
            TestOutcomeIDs = new List<ID>();
            InterpretationIDs = new List<ID>();
            TestGroupIDs = new List<ID>();
            DiagnosticStrategyIDs = new List<DiagStratIDs>();
        }

        #region Read No ID xml parsing

        /// <summary>
        /// Captions for the error reports of each ID section, handed to the MlReader read methods
        /// together with the element whose children they parse.
        /// </summary>
        internal readonly string Error_DiagIDs = "Error - DiagML ID Parse Error";
        internal readonly string Error_DesignDataIDs = "Error - Design Data ID Parse Error";
        internal readonly string Error_ItemIDs = "Error - Item ID Parse Error";
        internal readonly string Error_ObjectIDs = "Error - ItemObject ID Parse Error";
        internal readonly string Error_PortIDs = "Error - Port ID Parse Error";
        internal readonly string Error_IoObjectIDs = "Error - IoObject ID Parse Error";
        internal readonly string Error_AnnoObjectIDs = "Error - AnnoObject ID Parse Error";
        internal readonly string Error_FunctionIDs = "Error - Function ID Parse Error";
        internal readonly string Error_FailureModeIDs = "Error - FailureMode ID Parse Error";
        internal readonly string Error_NetIDs = "Error - Net ID Parse Error";
        internal readonly string Error_SymbolIDs = "Error - Symbol ID Parse Error";
        internal readonly string Error_DocumentViewIDs = "Error - DocumentView ID Parse Error";

        internal readonly string Error_MaintenanceDataIDs = "Error - Maintenance Data ID Parse Error";
        internal readonly string Error_MaintenanceProcedureIDs = "Error - MaintenanceProcedure ID Parse Error";

        internal readonly string Error_TestDataIDs = "Error - Test Data ID Parse Error";
        internal readonly string Error_TestIDs = "Error - Test ID Parse Error";
        internal readonly string Error_TestProcedureIDs = "Error - TestProcedure ID Parse Error";
        internal readonly string Error_InterpretationIDs = "Error - Test Interpretation ID Parse Error";
        internal readonly string Error_TestGroupIDs = "Error - TestGroup ID Parse Error";
        internal readonly string Error_ImplementationIDs = "Error - Test Implementation ID Parse Error";
        internal readonly string Error_Measurement_IDs = "Error - Test Measurement ID Parse Error";
        internal readonly string Error_Stimulus_IDs = "Error - Test Stimulus ID Parse Error";
        internal readonly string Error_ResourceIDs = "Error - Test Resource ID Parse Error";

        internal readonly string Error_DiagnosticIDs = "Error - Diagnostic ID Parse Error";

        internal readonly string Error_ConditionIDs = "Error - Test Condition ID Parse Error";
        internal readonly string Error_ActionIDs = "Error - Test Action ID Parse Error";

        /// <summary>
        /// The item whose Item_ID and Item_Ext_ID are being read. ImportDesignDataIDs sets it to
        /// null at every Item element, so both child elements fill the same IDExt in either order.
        /// </summary>
        private IDExt id;

        /// <summary>
        /// ItemIDs keeps one IDExt per Item. ItemHierIDs keeps one entry per distinct prefix of a
        /// raw Item_Ext_ID before its first dash. ParentChildIDs pairs the integer ID of an item
        /// with that of the group named by the item's own Ext_ID.
        /// </summary>
        internal List<IDExt> ItemIDs { get; set; }
        internal List<ID> ItemHierIDs { get; set; }
        internal List<ParentChildID> ParentChildIDs { get; set; }

        /// <summary>
        /// IDs in the SortedIDHashList tables arrive through CheckID, and LoadProject calls
        /// SetCapacity on each of them after the first pass. The plain List&lt;ID&gt; tables are
        /// numbered by ConvertIDArrayToInt instead.
        /// </summary>
        internal SortedIDHashList SortedObjectIDs { get; set; }
        internal SortedIDHashList SortedIoObjectIDs { get; set; }
        internal SortedIDHashList SortedAnnoObjectIDs { get; set; }

        internal SortedIDHashList SortedFunctionIDs { get; set; }
        internal SortedIDHashList SortedFailureModeIDs { get; set; }

        internal SortedIDHashList SortedNetIDs { get; set; }
        internal SortedIDHashList SortedPortIDs { get; set; }

        internal SortedIDHashList SortedTestIDs { get; set; }
        internal SortedIDHashList SortedTestProcedureIDs { get; set; }
        internal List<ID> SymbolIDs { get; set; }

        internal List<ID> DocumentViewIDs { get; set; }

        internal SortedIDHashList SortedMaintenanceProcedureIDs { get; set; }

        internal List<ID> TestOutcomeIDs { get; set; }
        internal List<ID> InterpretationIDs { get; set; }
        internal List<ID> TestGroupIDs { get; set; }

        internal List<DiagStratIDs> DiagnosticStrategyIDs { get; set; }

        /// <summary>
        /// Distinct EndItemSeverity values met under FailureMode elements, compared with Equals.
        /// </summary>
        internal List<EndItemSeverity> Severities { get; set; }

        internal SortedIDHashList SortedMeasurementIDs { get; set; }
        internal SortedIDHashList SortedStimuliIDs { get; set; }
        internal SortedIDHashList SortedResourceIDs { get; set; }
        internal SortedIDHashList SortedConditionIDs { get; set; }
        internal SortedIDHashList SortedActionIDs { get; set; }

        /// <summary>
        /// Gives each ID an Int_ID. Walking from the end, each DiagML_ID is parsed as an Int32 and
        /// used as is. At the first one that does not parse, the walk stops and the whole list is
        /// renumbered in list order from StartID, overwriting values already parsed. Example with
        /// StartID 100: "5", "x", "7" first gives 7, then stops at "x" and assigns 100, 101, 102,
        /// returning 103. With "3", "9" the IDs keep 3 and 9 and StartID comes back unchanged, as
        /// it also does for an empty list.
        /// </summary>
        internal static int ConvertIDArrayToInt(List<ID> IDArray, int StartID)
        {
            Boolean Converted = true;
            int i = IDArray.Count;
            while (--i >= 0)
            {
                int value;
                // One unparsable ID discards the parsed numbers of all the others, so a list never
                // mixes parsed and generated numbers.
                if (!Int32.TryParse(IDArray[i].DiagML_ID, out value))
                {
                    Converted = false;
                    break;
                }
                IDArray[i].Int_ID = value;
            }
            if (!Converted)
            {
                for (int n = 0; n < IDArray.Count; n++)
                {
                    IDArray[n].Int_ID = StartID++;
                }
            }
            return StartID;
        }

        /// <summary>
        /// Same rule as ConvertIDArrayToInt, for the IDExt items. Only DiagML_ID, the Item_ID text,
        /// is parsed; Ext_ID plays no part.
        /// </summary>
        internal static int ConvertIDExtArrayToInt(List<IDExt> IDArray, int StartID)
        {
            Boolean Converted = true;
            int i = IDArray.Count;
            while (--i >= 0)
            {
                int value;
                if (!Int32.TryParse(IDArray[i].DiagML_ID, out value))
                {
                    Converted = false;
                    break;
                }
                IDArray[i].Int_ID = value;
            }
            if (!Converted)
            {
                for (int n = 0; n < IDArray.Count; n++)
                {
                    IDArray[n].Int_ID = StartID++;
                }
            }
            return StartID;
        }

        #endregion

        #region Load Project

        /// <summary>
        /// Decodes up to the first 1000 bytes with Encoding.Default only to look for an XML
        /// declaration. If one is found, an XmlTextReader reads the first node and its Encoding is
        /// returned. Otherwise, or when that Encoding is null, Encoding.Default is used.
        /// </summary>
        private static Encoding GetXmlEncoding(string Filename)
        {
            int TestCount = 1000;
            string content = string.Empty;

            using (FileStream fs = new FileStream(Filename, FileMode.Open))
            {
                if (fs.Length < TestCount)
                    TestCount = (int)fs.Length;
                byte[] b = new byte[TestCount];
                fs.Read(b, 0, TestCount);

                content = Encoding.Default.GetString(b);
            }

            if (content.Contains("<?xml"))
            {
                XmlTextReader reader = new XmlTextReader(Filename) { XmlResolver = null };
                // Reading the first node takes in the declaration, after which the reader reports
                // the encoding it names or the one detected.
                reader.Read();
                Encoding enc = reader.Encoding;
                reader.Close();
                return (enc != null) ? enc : Encoding.Default;
            }
            return Encoding.Default;
        }

        ///<summary>
        ///Reads Xml ProjectData structure from xml file
        ///</summary>
        ///<param name="Filename"> Full filename with path</param>
        internal ProjectData LoadProject(string Filename)
        {
            // MainLoader is set before any reading and cleared after the try block. It is
            // therefore null again once this returns, also when an exception was caught. The
            // result is null on a missing file, a non-DiagML root, a failed ID pass or an
            // exception before the second pass finished.
            MainLoader = this;
            ProjectData data = null;
            try
            {
                if (File.Exists(Filename))
                {
                    // The encoding found here drives the StreamReader of the first pass and,
                    // through ctx, the reader of the second; its BodyName is stored on the result.
                    Encoding CurrentEncoding = GetXmlEncoding(Filename);
                    XmlReaderSettings strmSetting =
                        new XmlReaderSettings()
                        {
                            ConformanceLevel = ConformanceLevel.Document,
                            IgnoreWhitespace = false,
                            IgnoreComments = true,
                            CheckCharacters = false,
                            ValidationType = ValidationType.None
                        };

                    XmlNamespaceManager manager = new XmlNamespaceManager(new NameTable());
                    // ctx carries the encoding and XmlSpace.Preserve into the second-pass reader;
                    // the first-pass reader does not use it.
                    XmlParserContext ctx = new XmlParserContext(null, manager, null, XmlSpace.Preserve)
                    {
                        Encoding = CurrentEncoding
                    };

                    StreamReader FileIn = new StreamReader(Filename, CurrentEncoding);
                    // First-pass reader, with XmlResolver set to null so no external resource is
                    // fetched while IDs are gathered.
                    MlReader reader = new MlReader(new XmlTextReader(FileIn) { XmlResolver = null });

                    Boolean LastLoaded = false;

                    if (reader != null)
                    {
                        if (IsDiagMLProject(reader))
                        {
                            // ImportIDs is called for each section below DiagML_Project.
                            // LastLoaded stays false unless this returns true; in that case the
                            // second pass is skipped and null is returned.
                            LastLoaded = reader.ReadIdDataTrue(new MlReader.Import(ImportIDs), "DiagML_Project", Error_DiagIDs);
                        }
                        // SetCapacity is applied to every sorted table once all IDs of the file
                        // have been passed to CheckID, before the second pass reads ProjectData.
                        SortedAnnoObjectIDs.SetCapacity();
                        SortedFailureModeIDs.SetCapacity();
                        SortedFunctionIDs.SetCapacity();
                        SortedIoObjectIDs.SetCapacity();
                        SortedMaintenanceProcedureIDs.SetCapacity();
                        SortedNetIDs.SetCapacity();
                        SortedObjectIDs.SetCapacity();
                        SortedPortIDs.SetCapacity();
                        SortedTestIDs.SetCapacity();
                        SortedTestProcedureIDs.SetCapacity();
                        SortedMeasurementIDs.SetCapacity();
                        SortedStimuliIDs.SetCapacity();
                        SortedResourceIDs.SetCapacity();
                        SortedConditionIDs.SetCapacity();
                        SortedActionIDs.SetCapacity();

                        // The first-pass reader and its StreamReader are released before the file
                        // is opened again.
                        reader.Dispose();
                        FileIn.Dispose();
                    }

                    if (LastLoaded)
                    {
                        // Second pass: the file is opened again from the start and ProjectData is
                        // read from DiagML_Project, with whitespace nodes dropped. The ID tables
                        // filled above remain reachable through MainLoader while it reads.
                        Stream strm = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                        reader = new MlReader(new XmlTextReader(strm, XmlNodeType.Document, ctx)
                        {
                            WhitespaceHandling = WhitespaceHandling.None,
                            XmlResolver = null
                        });

                        if (reader != null)
                        {
                            if (IsDiagMLProject(reader))
                            {
                                data = reader.ReadClassData<ProjectData>("DiagML_Project");
                                // Records the name of the encoding the file was decoded with.
                                if(data != null) data.TextEncoding = CurrentEncoding.BodyName;
                            }
                            reader.Dispose();
                            strm.Dispose();
                        }
                    }
                }
                else
                {
                    ErrorMessages.ErrorMessage("Unable to locate file " + Filename, "Error - File Open Error");
                }
            }
            catch (Exception myException)
            {
                // Any exception from either pass is reported here, and LoadProject then returns
                // data, which is null unless the second pass had already assigned it.
                ErrorMessages.ErrorMessage(myException.Message, "Error - DiagML Read Error");
            }
            MainLoader = null;
            return data;
        }

        /// <summary>
        /// Both passes call this before reading, to check that the root element is DiagML_Project.
        /// It passes the caption for an invalid-file report to MlReader.IsType.
        /// </summary>
        private static Boolean IsDiagMLProject(MlReader reader)
        {
            return reader.IsType("DiagML_Project", "Error - Invalid DiagML File");
        }

        #endregion

        #region ID Parse

        /// <summary>
        /// Called by ReadIdDataTrue for each child of DiagML_Project. The four data sections go to
        /// their ID parsers, and any other element is skipped to its end element. The
        /// SetNodesAndValues and ClearOneLevel calls bracket the work on this element, a pattern
        /// most of the dispatchers below follow.
        /// </summary>
        private Boolean ImportIDs(MlReader reader, string NodeName)
        {
            Boolean Succeeded = true;
            MlReader.SetNodesAndValues(NodeName, string.Empty);

            if (NodeName.Equals("DesignData"))
            {
                Succeeded &= ParseDesignDataIDs(reader, NodeName);
            }
            else if (NodeName.Equals("MaintenanceData"))
            {
                Succeeded &= ParseMaintenanceDataIDs(reader, NodeName);
            }
            else if (NodeName.Equals("TestData"))
            {
                Succeeded &= ParseTestDataIDs(reader, NodeName);
            }
            else if (NodeName.Equals("DiagnosticData"))
            {
                Succeeded &= ParseDiagnosticDataIDs(reader, NodeName);
            }
            else
            {
                reader.ReadToEndElement(NodeName);
            }
            MlReader.ClearOneLevel();
            return Succeeded;
        }

        #region Design Data IDs

        /// <summary>
        /// Counts Item_ID elements over the load; this class neither resets nor reads it.
        /// </summary>
        public int itemcount;

        #region DesignData

        /// <summary>
        /// After the whole DesignData section is read, items are numbered from IDType.Item and
        /// groups from IDType.Hier. ParseParentChildIDs then copies those numbers into pairs, so it
        /// must come after both conversions. Symbols are numbered from 1000 and document views from
        /// IDType.DocumentView. The next free numbers returned by the conversions are not used.
        /// </summary>
        private Boolean ParseDesignDataIDs(MlReader reader, string EndNode)
        {
            Boolean Succeeded = reader.ReadIdDataTrue(new MlReader.Import(ImportDesignDataIDs), EndNode, Error_DesignDataIDs);

            ConvertIDExtArrayToInt(ItemIDs, IDType.Item);
            ConvertIDArrayToInt(ItemHierIDs, IDType.Hier);

            ParseParentChildIDs();

            ConvertIDArrayToInt(SymbolIDs, 1000);
            ConvertIDArrayToInt(DocumentViewIDs, IDType.DocumentView);

            return Succeeded;
        }

        /// <summary>
        /// Routes each DesignData child to its ID reader and skips unknown children to their end
        /// element. Item is the only branch that clears id first, since an item's two ID elements
        /// are merged into one IDExt.
        /// </summary>
        private Boolean ImportDesignDataIDs(MlReader reader, string NodeName)
        {
            Boolean Succeeded = true;
            MlReader.SetNodesAndValues(NodeName, string.Empty);
            if (NodeName.Equals("Item"))
            {
                id = null;
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportItemIDs), NodeName, Error_ItemIDs);
            }
            else if (NodeName.Equals("IoObject"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportIoObjectIDs), NodeName, Error_IoObjectIDs);
            }
            else if (NodeName.Equals("AnnoObject"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportAnnoObjectIDs), NodeName, Error_AnnoObjectIDs);
            }
            else if (NodeName.Equals("Function"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportFunctionIDs), NodeName, Error_FunctionIDs);
            }
            else if (NodeName.Equals("FailureMode"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportFailureModeIDs), NodeName, Error_FailureModeIDs);
            }
            else if (NodeName.Equals("Net"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportNetIDs), NodeName, Error_NetIDs);
            }
            else if (NodeName.Equals("Symbol"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportSymbolIDs), NodeName, Error_SymbolIDs);
            }
            else if (NodeName.Equals("DocumentView"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportDocumentViewIDs), NodeName, Error_DocumentViewIDs);
            }
            else
            {
                reader.ReadToEndElement(NodeName);
            }
            MlReader.ClearOneLevel();
            return Succeeded;
        }

        /// <summary>
        /// Pairs every item with every group whose DiagML_ID equals the item's Ext_ID, in a full
        /// nested scan over both lists. Example: items with Item_Ext_ID "M" and "M-2" give Ext_IDs
        /// "M" and "M:2" and groups "" and "M". Only item "M" matches group "M", giving one pair of
        /// their Int_IDs. An item with an empty Ext_ID pairs with group "" whenever that group
        /// exists.
        /// </summary>
        private void ParseParentChildIDs()
        {
            int isize = ItemIDs.Count;
            int psize = ItemHierIDs.Count;

            for (int i = 0; i < isize; i++)
            {
                for (int p = 0; p < psize; p++)
                {
                    if (ItemIDs[i].Ext_ID.Equals(ItemHierIDs[p].DiagML_ID))
                    {
                        ParentChildIDs.Add(new ParentChildID(ItemIDs[i].Int_ID, ItemHierIDs[p].Int_ID));
                    }
                }
            }
        }

        #endregion

        #region Items & Modules

        /// <summary>
        /// Handles the children of one Item. It returns true when NodeName was consumed here and
        /// false for any other element. Success goes through succeeded, which Item_ID sets to true
        /// while Item_Ext_ID and Name leave it alone.
        /// </summary>
        private Boolean ImportItemIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Item_ID"))
            {
                itemcount++;
                if (id == null)
                {
                    // The item is added to ItemIDs when the first of its ID elements creates it.
                    id = new IDExt(reader.ReadTextNodeValue(NodeName) ?? "", string.Empty);
                    ItemIDs.Add(id);
                }
                else
                {
                    // A later Item_ID in the same Item overwrites the value without adding a
                    // second entry.
                    id.DiagML_ID = reader.ReadTextNodeValue(NodeName) ?? "";
                }
                succeeded = true;
            }
            else if (NodeName.Equals("Item_Ext_ID"))
            {
                string value = reader.ReadTextNodeValue(NodeName) ?? "";
                if (id == null)
                {
                    // Ext_ID is kept with every dash turned into a colon, so "PCB-U12" becomes
                    // "PCB:U12". The raw value is what ParseItemHierIDs splits.
                    id = new IDExt(string.Empty, value.Replace("-", ":"));
                    ItemIDs.Add(id);
                }
                else
                {
                    id.Ext_ID = value.Replace("-", ":");
                }
                // Each Item_Ext_ID also registers its group, once per distinct prefix.
                ParseItemHierIDs(value);
            }
            else if (NodeName.Equals("Name"))
            {
                string name = reader.ReadTextNodeValue(NodeName) ?? "";
                // Name is only recorded with MlReader and adds no ID.
                MlReader.SetNodesAndValues(NodeName, name);
            }
            else if (NodeName.Equals("Port"))
            {
                MlReader.SetNodesAndValues(NodeName, string.Empty);
                // Ports directly under an Item and ports under an Object both end up in
                // SortedPortIDs.
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportPortIDs), NodeName, Error_PortIDs);
                MlReader.ClearOneLevel();
            }
            else if (NodeName.Equals("Object"))
            {
                MlReader.SetNodesAndValues(NodeName, string.Empty);
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportObjectIDs), NodeName, Error_ObjectIDs);
                MlReader.ClearOneLevel();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the part of Ext_ID before its first dash as a group, unless an equal one is already
        /// listed. With no dash, or a dash as the first character, the group is the empty string.
        /// Examples: "PCB-U12-3" gives "PCB"; "PCB" and "-U12" both give "".
        /// </summary>
        private void ParseItemHierIDs(string Ext_ID)
        {
            string HierID = "";
            int index = Ext_ID.IndexOf('-');
            if (index > 0)
            {
                HierID = Ext_ID.Substring(0, index);
            }

            Boolean Exists = false;
            int i = ItemHierIDs.Count;
            while (--i >= 0)
            {
                if (ItemHierIDs[i].DiagML_ID.Equals(HierID))
                {
                    Exists = true;
                    break;
                }
            }

            if (!Exists)
            {
                ItemHierIDs.Add(new ID(HierID));
            }
        }

        private Boolean ImportPortIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Port_ID"))
            {
                // The null-coalescing here and in the handlers below turns a missing text value
                // into an empty string, so CheckID and the ID constructors get a non-null string.
                SortedPortIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles children of an Object. Its Object_ID goes to SortedObjectIDs, and its nested
        /// Port elements reuse ImportPortIDs.
        /// </summary>
        private Boolean ImportObjectIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Object_ID"))
            {
                SortedObjectIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else if (NodeName.Equals("Port"))
            {
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportPortIDs), NodeName, Error_PortIDs);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The IoObject, AnnoObject, Function, Net, MaintenanceProcedure, Test, TestProcedure and
        /// implementation handlers share one shape. Their single _ID element goes to the matching
        /// sorted table's CheckID and marks success. Any other element returns false without being
        /// read.
        /// </summary>
        private Boolean ImportIoObjectIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("IoObject_ID"))
            {
                SortedIoObjectIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportAnnoObjectIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("AnnoObject_ID"))
            {
                SortedAnnoObjectIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportFunctionIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Function_ID"))
            {
                SortedFunctionIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportFailureModeIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("FailureMode_ID"))
            {
                SortedFailureModeIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else if (NodeName.Equals("EndItemSeverity"))
            {
                // EndItemSeverity is read as a whole object and kept once; an equal one already in
                // Severities makes it be dropped. This branch does not change succeeded.
                EndItemSeverity ends = reader.ReadClassData<EndItemSeverity>(NodeName);
                Boolean Exists = false;
                int i = Severities.Count;
                while (--i >= 0)
                {
                    if (Severities[i].Equals(ends))
                    {
                        Exists = true;
                        break;
                    }
                }
                if (!Exists)
                {
                    Severities.Add(ends);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportNetIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Net_ID"))
            {
                SortedNetIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportSymbolIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Symbol_ID"))
            {
                // Unlike the sorted tables, every Symbol_ID is appended, so a repeated value makes
                // a second entry, and GetSymbolID then finds the later one.
                SymbolIDs.Add(new ID(reader.ReadTextNodeValue(NodeName) ?? ""));
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportDocumentViewIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("DocumentView_ID"))
            {
                // Appended without a duplicate check, like symbols.
                DocumentViewIDs.Add(new ID(reader.ReadTextNodeValue(NodeName) ?? ""));
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        #endregion

        #endregion

        #region Maintenance Data IDs

        /// <summary>
        /// Reads MaintenanceData. MaintenanceProcedure elements feed SortedMaintenanceProcedureIDs,
        /// and every other child is skipped.
        /// </summary>
        private Boolean ParseMaintenanceDataIDs(MlReader reader, string EndNode)
        {
            return reader.ReadIdDataTrue(new MlReader.Import(ImportMaintenanceIDs), EndNode, Error_MaintenanceDataIDs);
        }

        private Boolean ImportMaintenanceIDs(MlReader reader, string NodeName)
        {
            Boolean Succeeded = true;
            MlReader.SetNodesAndValues(NodeName, string.Empty);
            if (NodeName.Equals("MaintenanceProcedure"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportMaintenanceProcedureIDs), NodeName, Error_MaintenanceProcedureIDs);
            }
            else
            {
                reader.ReadToEndElement(NodeName);
            }
            MlReader.ClearOneLevel();
            return Succeeded;
        }

        private Boolean ImportMaintenanceProcedureIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("MaintenanceProcedure_ID"))
            {
                SortedMaintenanceProcedureIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Test Data IDs

        /// <summary>
        /// Once TestData is read, outcomes are numbered from 1000, interpretations from
        /// IDType.Interpretation and test groups from IDType.TestGroup. Test, procedure and
        /// implementation IDs sit in sorted tables and are not numbered here.
        /// </summary>
        private Boolean ParseTestDataIDs(MlReader reader, string EndNode)
        {
            Boolean Succeeded = reader.ReadIdDataTrue(new MlReader.Import(ImportTestDataIDs), EndNode, Error_TestDataIDs);

            ConvertIDArrayToInt(TestOutcomeIDs, 1000);
            ConvertIDArrayToInt(InterpretationIDs, IDType.Interpretation);
            ConvertIDArrayToInt(TestGroupIDs, IDType.TestGroup);

            return Succeeded;
        }

        /// <summary>
        /// Interpretations and Implementation are container elements read with ReadIdDataTrue.
        /// TestProcedure, Test and TestGroup are read with ReadIdDataFalse handlers.
        /// </summary>
        private Boolean ImportTestDataIDs(MlReader reader, string NodeName)
        {
            Boolean Succeeded = true;
            MlReader.SetNodesAndValues(NodeName, string.Empty);
            if (NodeName.Equals("TestProcedure"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportTestProcedureIDs), NodeName, Error_TestProcedureIDs);
            }
            else if (NodeName.Equals("Test"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportTestIDs), NodeName, Error_TestIDs);
            }
            else if (NodeName.Equals("Interpretations"))
            {
                Succeeded &= reader.ReadIdDataTrue(new MlReader.Import(ImportInterpretationsIDs), NodeName, Error_InterpretationIDs);
            }
            else if (NodeName.Equals("TestGroup"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportTestGroupIDs), NodeName, Error_TestGroupIDs);
            }
            else if (NodeName.Equals("Implementation"))
            {
                // The lambda adapts ImportImplementationIDs to the Import signature. Its own
                // return, whether the element was recognised, is discarded, and only the success
                // flag, starting at true, is passed on.
                Succeeded &= reader.ReadIdDataTrue((r, n) => { Boolean child = true; ImportImplementationIDs(r, n, ref child); return child; }, NodeName, Error_ImplementationIDs);
            }
            else
            {
                reader.ReadToEndElement(NodeName);
            }
            MlReader.ClearOneLevel();
            return Succeeded;
        }

        private Boolean ImportTestProcedureIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("TestProcedure_ID"))
            {
                SortedTestProcedureIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else if (NodeName.Equals("Outcome"))
            {
                // Outcomes are read with the underlying XmlReader, not with MlReader. The ImportWithSuccess
                // result of the procedure is left unchanged here.
                ParseTestOutcomeIDs(reader.Reader, NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the children of one Outcome straight from the XmlReader until the Outcome end
        /// element. Each distinct Outcome_ID text is added to TestOutcomeIDs; other elements are
        /// skipped with ParseData.ReadToEndElement. The same outcome ID under several procedures
        /// therefore yields one entry and one number. Returns true only if an Outcome_ID was read.
        /// An exception is reported and ends the loop with the result gathered so far.
        /// </summary>
        private Boolean ParseTestOutcomeIDs(XmlReader reader, string EndNode)
        {
            Boolean Succeeded = false;
            string NodeName = string.Empty;
            
            try
            {
                while ((reader.EOF == false) && reader.Read())
                {
                    if (reader.IsStartElement() == true)
                    {
                        // A start element with the same name as EndNode is passed over without
                        // being read to its end.
                        if (reader.LocalName != EndNode)
                        {
                            NodeName = reader.LocalName;
                            if (NodeName.Equals("Outcome_ID"))
                            {
                                string name = ParseData.ReadTextNodeValue(reader, ref NodeName) ?? "";
                                Boolean Exists = false;
                                int i = TestOutcomeIDs.Count;
                                while (--i >= 0)
                                {
                                    if (TestOutcomeIDs[i].DiagML_ID.Equals(name))
                                    {
                                        Exists = true;
                                        break;
                                    }
                                }
                                if (!Exists)
                                {
                                    TestOutcomeIDs.Add(new ID(name));
                                }
                                Succeeded = true;
                            }
                            else
                            {
                                ParseData.ReadToEndElement(reader, ref NodeName);
                            }
                        }
                    }
                    else if ((reader.NodeType == XmlNodeType.EndElement ) && (reader.LocalName.Equals(EndNode)))
                    {
                        // Stopping on the end element of EndNode leaves the reader positioned
                        // there when control goes back to MlReader.
                        break;
                    }
                }
            }
            catch (Exception myException)
            {
                ErrorMessages.ErrorMessage(myException.Message, "Error - Test Outcome ID Parse Error");
            }
            return Succeeded;
        }

        private Boolean ImportTestIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Test_ID"))
            {
                SortedTestIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the children of Interpretations. Each Interpretation is read for its
        /// Interpretation_ID, and anything else is skipped to its end element.
        /// </summary>
        private Boolean ImportInterpretationsIDs(MlReader reader, string NodeName)
        {
            Boolean Succeeded = true;
            if (NodeName.Equals("Interpretation"))
            {
                Succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportInterpretationID), NodeName, Error_TestIDs);
            }
            else
            {
                reader.ReadToEndElement(NodeName);
            }
            return Succeeded;
        }

        private Boolean ImportInterpretationID(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Interpretation_ID"))
            {
                // No duplicate check is made, so each Interpretation_ID adds an entry.
                InterpretationIDs.Add(new ID(reader.ReadTextNodeValue(NodeName) ?? ""));
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// TestGroup_ID values are appended without a duplicate check and numbered later in
        /// ParseTestDataIDs.
        /// </summary>
        private Boolean ImportTestGroupIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("TestGroup_ID"))
            {
                TestGroupIDs.Add(new ID(reader.ReadTextNodeValue(NodeName) ?? ""));
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Routes the children of Implementation to the measurement, stimulus, resource, condition
        /// and action handlers, each feeding its own sorted table. Their results are ANDed into
        /// succeeded, and an unknown child returns false.
        /// </summary>
        private Boolean ImportImplementationIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Measurement"))
            {
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportMeasurementIDs), NodeName, Error_Measurement_IDs);
            }
            else if (NodeName.Equals("Stimulus"))
            {
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportStimulis_IDs), NodeName, Error_Stimulus_IDs);
            }
            else if (NodeName.Equals("Resource"))
            {
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportResource_IDs), NodeName, Error_ResourceIDs);
            }
            else if (NodeName.Equals("Condition"))
            {
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportCondition_IDs), NodeName, Error_ConditionIDs);
            }
            else if (NodeName.Equals("Action"))
            {
                succeeded &= reader.ReadIdDataFalse(new MlReader.ImportWithSuccess(ImportActionIDs), NodeName, Error_ActionIDs);
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportMeasurementIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Measurement_ID"))
            {
                SortedMeasurementIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportStimulis_IDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Stimulus_ID"))
            {
                SortedStimuliIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportResource_IDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Resource_ID"))
            {
                SortedResourceIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportCondition_IDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Condition_ID"))
            {
                SortedConditionIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        private Boolean ImportActionIDs(MlReader reader, string NodeName, ref Boolean succeeded)
        {
            if (NodeName.Equals("Action_ID"))
            {
                SortedActionIDs.CheckID(reader.ReadTextNodeValue(NodeName) ?? "");
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Diagnostic Data IDs

        /// <summary>
        /// Reads DiagnosticData, where each DiagnosticStrategy child builds its own DiagStratIDs.
        /// </summary>
        private Boolean ParseDiagnosticDataIDs(MlReader reader, string EndNode)
        {
            return reader.ReadIdDataTrue(new MlReader.Import(ImportDiagnosticDataIDs), EndNode, Error_DiagnosticIDs);
        }

        private Boolean ImportDiagnosticDataIDs(MlReader reader, string NodeName)
        {
            Boolean Succeeded = true;
            if (NodeName.Equals("DiagnosticStrategy"))
            {
                // The DiagStratIDs parses its own strategy and is added to DiagnosticStrategyIDs
                // even when that parse reports failure, which only clears Succeeded.
                DiagStratIDs ds = new DiagStratIDs();
                Succeeded &= ds.ParseDiagnosticStrategyIDs(reader, ref NodeName);
                DiagnosticStrategyIDs.Add(ds);
            }
            else
            {
                reader.ReadToEndElement(NodeName);
            }
            return Succeeded;
        }

        #endregion

        #endregion

        #region Return IDs Methods

        /// <summary>
        /// Looks up an item by its Item_ID text. Like the other lookups below, it scans from the
        /// end, so with repeated IDs the last one read wins, and it returns 0 when nothing matches.
        /// An Item_ID that parsed to 0 cannot be told apart from a miss.
        /// </summary>
        public int GetItemID(string DiagML_ID)
        {
            int i = ItemIDs.Count;
            while (--i >= 0)
            {
                if (ItemIDs[i].DiagML_ID.Equals(DiagML_ID))
                {
                    return ItemIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Takes a raw, dashed Ext_ID and derives its group as ParseItemHierIDs does, so "PCB-U12"
        /// looks up "PCB". The colon form kept in ItemIDs has no dash and would look up the ""
        /// group, which exists only if an Item_Ext_ID without a dash past its first character was
        /// read.
        /// </summary>
        public int GetItemHierID(string Ext_ID)
        {
            string HierID = "";
            int index = Ext_ID.IndexOf('-');
            if (index > 0)
            {
                HierID = Ext_ID.Substring(0, index);
            }
            
            int i = ItemHierIDs.Count;
            while (--i >= 0)
            {
                if (ItemHierIDs[i].DiagML_ID.Equals(HierID))
                {
                    return ItemHierIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Searches the pairs built by ParseParentChildIDs from the end, matching Parent_ID with
        /// Equals against the given string. It returns the paired Child_ID, the group number, or 0.
        /// </summary>
        public int GetChildHierID(string Parent_ID)
        {
            int i = ParentChildIDs.Count;
            while (--i >= 0)
            {
                if (ParentChildIDs[i].Parent_ID.Equals(Parent_ID))
                {
                    return ParentChildIDs[i].Child_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Symbol numbers come from ParseDesignDataIDs, so a lookup is meaningful only after the
        /// DesignData section has been read.
        /// </summary>
        public int GetSymbolID(string DiagML_ID)
        {
            int i = SymbolIDs.Count;
            while (--i >= 0)
            {
                if (SymbolIDs[i].DiagML_ID.Equals(DiagML_ID))
                {
                    return SymbolIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search over document views, numbered from IDType.DocumentView unless all their IDs
        /// parse as integers.
        /// </summary>
        public int GetDocumentViewID(string DiagML_ID)
        {
            int i = DocumentViewIDs.Count;
            while (--i >= 0)
            {
                if (DocumentViewIDs[i].DiagML_ID.Equals(DiagML_ID))
                {
                    return DocumentViewIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Outcome IDs are unique in their list, so at most one entry can match.
        /// </summary>
        public int GetTestOutcomeID(string DiagML_ID)
        {
            int i = TestOutcomeIDs.Count;
            while (--i >= 0)
            {
                if (TestOutcomeIDs[i].DiagML_ID.Equals(DiagML_ID))
                {
                    return TestOutcomeIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Interpretation IDs are not deduplicated, so with repeats the last one listed is
        /// returned.
        /// </summary>
        public int GetInterpretationID(string DiagML_ID)
        {
            int i = InterpretationIDs.Count;
            while (--i >= 0)
            {
                if (InterpretationIDs[i].DiagML_ID.Equals(DiagML_ID))
                {
                    return InterpretationIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Test group IDs are not deduplicated either; the last matching entry wins.
        /// </summary>
        public int GetTestGroupID(string DiagML_ID)
        {
            int i = TestGroupIDs.Count;
            while (--i >= 0)
            {
                if (TestGroupIDs[i].DiagML_ID.Equals(DiagML_ID))
                {
                    return TestGroupIDs[i].Int_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds a strategy by Name, checking the last one added first, or returns null when none
        /// matches.
        /// </summary>
        public DiagStratIDs GetDiagStratIDs(string Name)
        {
            int i = DiagnosticStrategyIDs.Count;
            while (--i >= 0)
            {
                if (DiagnosticStrategyIDs[i].Name.Equals(Name))
                {
                    return DiagnosticStrategyIDs[i];
                }
            }
            return null;
        }

        #endregion
    }
}
