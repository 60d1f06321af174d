/*
 * Holds the settings of one user agreement: ID and Index, name and description, login and
 * passphrase options, RTF text or file name, button captions and dialog proportions. Setters act
 * only on a real change and set UpdateRequired, which raises UpdateStateChanged. Every setter
 * except ID also raises PropertyChanged. Read and Write handle the binary project format, while
 * InitializeReader, Import and WriteXml handle XML. In both formats the passphrase passes through
 * CryptoEngine with the class's static key and IV, and it is held in memory as plain text.
 */
using System;
using System.Xml;
using SkiaSharp;
using EVRALIX.Events;
using EVRALIX.Utility;
using EVRALIX.Xml;
using EVRALIX.Serialization;


namespace EVRALIX.Project
{
    public sealed class UserAgreement : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IDisposable
    {
        /// <summary>
        /// Written first by Write and discarded by Read.
        /// </summary>
        private static readonly short FILEVER = 100;

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event PropertyChangedHandler PropertyChanged;
        private void OnPropertyChanged(PropertyChangedArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Copies every field except the update flag. Events are not carried over, so the copy has
        /// no subscribers and starts with UpdateRequired false. SKSize is a struct and strings are
        /// immutable, so the copy shares no mutable state with the original.
        /// </summary>
        public UserAgreement Clone()
        {
            var rv = new UserAgreement
            {
                _id = _id,
                _index = _index,
                _name = _name,
                _description = _description,
                _agreementIsLogin = _agreementIsLogin,
                _requiresPassphrase = _requiresPassphrase,
                _passphraseTitle = _passphraseTitle,
                _passphrase = _passphrase,
                _rtf = _rtf,
                _rtfFilename = _rtfFilename,
                _acknowledgementButtonText = _acknowledgementButtonText,
                _cancelButtonText = _cancelButtonText,
                _hideCancelButton = _hideCancelButton,
                _dialogProportions = _dialogProportions
            };

            return rv;
        }

        /// <summary>
        /// The IV and key are used both to encrypt (in Write and WriteXml) and to decrypt (in Read
        /// and Import). Both sides must use the same arrays for a stored passphrase to come back.
        /// </summary>
        private static readonly byte[] encryptionIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly byte[] encryptionKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                         0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// ID and Index both start at -1 until the internal constructor, Read, InitializeReader or
        /// a setter assigns them.
        /// </summary>
        private int _id = -1;
        private int _index = -1;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private bool _agreementIsLogin;
        private bool _requiresPassphrase;
        /// <summary>
        /// This default and the two button captions survive an XML load whenever WriteXml left
        /// their node out, because Import assigns only the fields whose nodes it is given.
        /// </summary>
        private string _passphraseTitle = "Passphrase";
        private string _passphrase = string.Empty;
        private string _rtf = string.Empty;
        private string _rtfFilename = string.Empty;
        private string _acknowledgementButtonText = "Accept";
        private string _cancelButtonText = "Cancel";
        private bool _hideCancelButton;
        /// <summary>
        /// Both dimensions default to 0.6666667, about two thirds.
        /// </summary>
        private SKSize _dialogProportions = new SKSize(0.6666667f, 0.6666667f);
        private bool _updateRequired;

        #region Properties
        /// <summary>
        /// Unlike the other setters, this raises no PropertyChanged, only UpdateRequired.
        /// UserAgreementCollection keeps its list ordered by ID for binary search, so changing the
        /// ID of an agreement already in a collection leaves that list out of order.
        /// </summary>
        public int ID
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    UpdateRequired = true;
                }
            }
        }
        public int Index
        {
            get => _index;
            set
            {
                if (_index != value)
                {
                    var args = new PropertyChangedArgs(nameof(Index), _index, value);

                    _index = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    var args = new PropertyChangedArgs(nameof(Name), _name, value);

                    _name = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    var args = new PropertyChangedArgs(nameof(Description), _description, value);

                    _description = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public bool AgreementIsLogin
        {
            get => _agreementIsLogin;
            set
            {
                if (_agreementIsLogin != value)
                {
                    var args = new PropertyChangedArgs(nameof(AgreementIsLogin), _agreementIsLogin, value);

                    _agreementIsLogin = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public bool RequiresPassphrase
        {
            get => _requiresPassphrase;
            set
            {
                if (_requiresPassphrase != value)
                {
                    var args = new PropertyChangedArgs(nameof(RequiresPassphrase), _requiresPassphrase, value);

                    _requiresPassphrase = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string PassphraseTitle
        {
            get => _passphraseTitle;
            set
            {
                if (_passphraseTitle != value)
                {
                    var args = new PropertyChangedArgs(nameof(PassphraseTitle), _passphraseTitle, value);

                    _passphraseTitle = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string Passphrase
        {
            get => _passphrase;
            set
            {
                if (_passphrase != value)
                {
                    var args = new PropertyChangedArgs(nameof(Passphrase), _passphrase, value);

                    _passphrase = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string CancelButtonText
        {
            get => _cancelButtonText;
            set
            {
                if (_cancelButtonText != value)
                {
                    var args = new PropertyChangedArgs(nameof(CancelButtonText), _cancelButtonText, value);

                    _cancelButtonText = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        /// <summary>
        /// Reports the property name as "Rtf" rather than "RTF".
        /// </summary>
        public string RTF
        {
            get => _rtf;
            set
            {
                if (_rtf != value)
                {
                    var args = new PropertyChangedArgs("Rtf", _rtf, value);

                    _rtf = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string RtfFilename
        {
            get => _rtfFilename;
            set
            {
                if (_rtfFilename != value)
                {
                    var args = new PropertyChangedArgs(nameof(RtfFilename), _rtfFilename, value);

                    _rtfFilename = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public string AcknowledgementButtonText
        {
            get => _acknowledgementButtonText;
            set
            {
                if (_acknowledgementButtonText != value)
                {
                    var args = new PropertyChangedArgs(nameof(AcknowledgementButtonText), _acknowledgementButtonText, value);

                    _acknowledgementButtonText = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        public bool HideCancelButton
        {
            get => _hideCancelButton;
            set
            {
                if (_hideCancelButton != value)
                {
                    var args = new PropertyChangedArgs(nameof(HideCancelButton), _hideCancelButton, value);

                    _hideCancelButton = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }
        /// <summary>
        /// SKSize compares by value, so assigning the same width and height raises nothing.
        /// </summary>
        public SKSize DialogProportions
        {
            get => _dialogProportions;
            set
            {
                if (_dialogProportions != value)
                {
                    var args = new PropertyChangedArgs(nameof(DialogProportions), _dialogProportions, value);

                    _dialogProportions = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }
            }
        }

        /// <summary>
        /// Every assignment raises UpdateStateChanged, even an unchanged value.
        /// UserAgreementCollection listens to this event to mark itself dirty.
        /// </summary>
        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #endregion
        /// <summary>
        /// Clears the flag silently, unlike assigning UpdateRequired = false, so a listening
        /// collection is not notified.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        #region Construction and Destruction

        public UserAgreement()
        {
        }

        /// <summary>
        /// Used by UserAgreementCollection.AddNewAgreement. Fields are set directly, so no events
        /// fire and UpdateRequired stays false.
        /// </summary>
        internal UserAgreement(int id, int index, string name, string description)
        {
            _id = id;
            _index = index;
            _name = name;
            _description = description;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches each UpdateStateChanged subscriber by walking a snapshot of the invocation
        /// list. A second call finds none left.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free any other managed objects here.
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= d;
                    }
                }
            }
        }

        #endregion

        #region Interface EVRALIX.Serialization.IDSISerializer
        /// <summary>
        /// Must mirror Write field by field: version (discarded), ID, Index, name, description, two
        /// flags, title, encrypted passphrase, RTF, RTF file name, both captions, hide flag and
        /// proportions. Adding a field to one method without the other shifts every later value.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16();
            _id = reader.ReadInt32();
            _index = reader.ReadInt32();
            _name = reader.ReadString();
            _description = reader.ReadString();
            _agreementIsLogin = reader.ReadBoolean();
            _requiresPassphrase = reader.ReadBoolean();
            _passphraseTitle = reader.ReadString();
            string encrypted = reader.ReadString();
            // The stored string is ciphertext, while the field and property hold the decrypted
            // passphrase.
            _passphrase = CryptoEngine.DecryptAES(encrypted, encryptionKey, encryptionIV);
            _rtf = reader.ReadString();
            _rtfFilename = reader.ReadString();
            _acknowledgementButtonText = reader.ReadString();
            _cancelButtonText = reader.ReadString();
            _hideCancelButton = reader.ReadBoolean();
            _dialogProportions = reader.ReadSizeF();
        }

        /// <summary>
        /// Returns 21 plus the lengths WriteString reports for the eight strings. The fixed-size
        /// fields add nothing beyond the 21.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(_id);
            writer.Write(_index);
            int assignLength = writer.WriteString(_name);
            assignLength += writer.WriteString(_description);
            writer.Write(_agreementIsLogin);
            writer.Write(_requiresPassphrase);
            assignLength += writer.WriteString(_passphraseTitle);
            // Encrypted on every write, whatever the passphrase holds, so Read always finds a
            // string at this position to decrypt.
            var encrypted = CryptoEngine.EncryptAES(_passphrase, encryptionKey, encryptionIV);
            assignLength += writer.WriteString(encrypted);
            assignLength += writer.WriteString(_rtf);
            assignLength += writer.WriteString(_rtfFilename);
            assignLength += writer.WriteString(_acknowledgementButtonText);
            assignLength += writer.WriteString(_cancelButtonText);
            writer.Write(_hideCancelButton);
            writer.Write(_dialogProportions);
            return (21 + assignLength);
        }
        #endregion

        #region Interface IXmlReader
        /// <summary>
        /// ID and Index come from attributes of the agreement element. All other values arrive as
        /// child nodes through Import.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            _id = reader.ReadAttributeIntValue("ID");
            _index = reader.ReadAttributeIntValue("Index");
        }
        /// <summary>
        /// Names are matched case-sensitively, and three XML names differ from the property names:
        /// IsLogin, AcknowledgementText and CancelText. Returns false for unrecognized names. Every
        /// branch except DialogProportions writes its field directly, so those branches raise no
        /// events.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))
            {
                _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("IsLogin"))
            {
                _agreementIsLogin = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("RequiresPassphrase"))
            {
                _requiresPassphrase = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("PassphraseTitle"))
            {
                _passphraseTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Passphrase"))
            {
                string encrypted = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                _passphrase = CryptoEngine.DecryptAES(encrypted, encryptionKey, encryptionIV);
            }
            else if (NodeName.Equals("Rtf"))
            {
                _rtf = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("RtfFilename"))
            {
                _rtfFilename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("AcknowledgementText"))
            {
                _acknowledgementButtonText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("CancelText"))
            {
                _cancelButtonText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("HideCancelButton"))
            {
                _hideCancelButton = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DialogProportions"))
            {
                // Goes through the property setter, so a differing value here sets UpdateRequired
                // and raises PropertyChanged during loading.
                DialogProportions = reader.ReadAttributeSizeFValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ID, Index and Name are always written. Each other value is written only when it is true
        /// or has non-whitespace text, so false flags and blank strings are left out and Import
        /// leaves those fields untouched. A blank passphrase produces no Passphrase node at all.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("UserAgreement");
            writer.WriteAttributeString("ID", _id.ToString());
            writer.WriteAttributeString("Index", _index.ToString());
            writer.WriteElementString("Name", _name);
            if (!string.IsNullOrWhiteSpace(_description))
            {
                writer.WriteElementString("Description", _description);
            }
            if (_agreementIsLogin)
            {
                writer.WriteElementString("IsLogin", _agreementIsLogin.ToString());
            }
            if (_requiresPassphrase)
            {
                writer.WriteElementString("RequiresPassphrase", _requiresPassphrase.ToString());
            }
            if (!string.IsNullOrWhiteSpace(_passphraseTitle))
            {
                writer.WriteElementString("PassphraseTitle", _passphraseTitle);
            }
            if (!string.IsNullOrWhiteSpace(_passphrase))
            {
                var encrypted = CryptoEngine.EncryptAES(_passphrase, encryptionKey, encryptionIV);
                writer.WriteElementString("Passphrase", encrypted);
            }
            if (!string.IsNullOrWhiteSpace(_rtf))
            {
                writer.WriteElementString("Rtf", _rtf);
            }
            if (!string.IsNullOrWhiteSpace(_rtfFilename))
            {
                writer.WriteElementString("RtfFilename", _rtfFilename);
            }
            if (!string.IsNullOrWhiteSpace(_acknowledgementButtonText))
            {
                writer.WriteElementString("AcknowledgementText", _acknowledgementButtonText);
            }
            if (!string.IsNullOrWhiteSpace(_cancelButtonText))
            {
                writer.WriteElementString("CancelText", _cancelButtonText);
            }
            if (_hideCancelButton)
            {
                writer.WriteElementString("HideCancelButton", _hideCancelButton.ToString());
            }
            // Read back by Import through ReadAttributeSizeFValue under the same name.
            writer.WriteAttributeSizeFValue("DialogProportions", DialogProportions);
            writer.WriteEndElement();
        }

        #endregion

    }
}
