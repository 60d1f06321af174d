/*
 * Holds the settings of one popup message and tells listeners when they change: its ID and set,
 * caption and message text, fonts, colours, display style, width and icon. Every setting setter
 * ignores an unchanged value and otherwise sets UpdateRequired, whose setter raises
 * UpdateStateChanged. Changing CaptionText also raises NameChanged, because Name is the caption
 * text. ResetUpdateRequired clears the flag without any event. Painting, measuring and XML reading
 * and writing are in other parts of this partial class, and Dispose detaches every event
 * subscriber.
 */
using System;
using System.Linq;
using EVRALIX.Project.Text;
using SkiaSharp;
using EVRALIX.Xml;
using EVRALIX.Utility;

namespace EVRALIX.Workbench.PopupMessages
{
    public partial class Message : IXmlReader, IXmlReaderPreProcess, INameChanged, IDisposable
    {
        private int _id;
        private int _messageSetID;
        private MessageDisplayStyle _displayStyle;
        private int _overallWidth;
        private bool _fitWidth;
        private string _captionText = string.Empty;
        private TextJustification _captionJustification;
        private SKColor _captionTextColor;
        private SKColor _captionBackgroundColor;
        private string _captionFontName = string.Empty;
        private float _captionFontSize;
        private string _messageText = string.Empty;
        private TextJustification _messageJustification;
        private SKColor _messageTextColor;
        private SKColor _messageBackgroundColor;
        private string _messageFontName = string.Empty;
        private float _messageFontSize;
        private MessageIcon _messageIcon;
        private string _iconFile = string.Empty;
        private IconSize _iconSize;
        /// <summary>
        /// Set by any setting change, and cleared only by ResetUpdateRequired or by assigning
        /// UpdateRequired directly.
        /// </summary>
        private bool _updateRequired;
        private bool _isVisible;
        /// <summary>
        /// The last size painted or measured, in scaled units. A zero width and zero height means
        /// nothing has been measured yet.
        /// </summary>
        private SKSize _measuredSize;

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
            => UpdateStateChanged?.Invoke(this, e);
        public event EventHandler? NameChanged;
        protected void OnNameChanged()
            => NameChanged?.Invoke(this, EventArgs.Empty);


        /// <summary>
        /// A message in no set (-1) with the built-in defaults. Fields are set directly, so no
        /// events fire.
        /// </summary>
        public Message()
        {
            _id = 0;
            _messageSetID = -1;
            _messageText = string.Empty;
            _captionText = string.Empty;
            SetDefaults();
        }

        /// <summary>
        /// MessageSetID goes through its property, which sets UpdateRequired. No handlers can be
        /// attached yet, so that event reaches no listener. FitWidth stays false.
        /// </summary>
        public Message(int ID, int messageSetID, string captionText, string messageText)
        {
            _id = ID;
            MessageSetID = messageSetID;
            _captionText = captionText;
            _messageText = messageText;
            SetDefaults();
        }

        /// <summary>
        /// Does not call SetDefaults: every style value comes from options. FitWidth is not taken
        /// from options and stays false.
        /// </summary>
        public Message(int ID, int messageSetID, string captionText, string messageText, MessageEditOptions options)
        {
            _id = ID;
            MessageSetID = messageSetID;
            _captionText = captionText;
            _messageText = messageText;
            _displayStyle = options.DisplayStyle;
            _overallWidth = options.OverallWidth;
            _captionTextColor = options.CaptionTextColor;
            _captionBackgroundColor = options.CaptionBackgroundColor;
            _captionJustification = options.CaptionJustification;
            _captionFontName = options.CaptionFontName;
            _captionFontSize = options.CaptionFontSize;
            _messageTextColor = options.MessageTextColor;
            _messageBackgroundColor = options.MessageBackgroundColor;
            _messageJustification = options.MessageJustification;
            _messageFontName = options.MessageFontName;
            _messageFontSize = options.MessageFontSize;
            _messageIcon = options.Icon;
            _iconFile = options.IconFile;
            _iconSize = options.IconSize;
        }

        /// <summary>
        /// Only fields are written here, so applying the defaults raises no change events and
        /// leaves UpdateRequired untouched.
        /// </summary>
        private void SetDefaults()
        {
            _displayStyle = MessageDisplayStyle.CaptionAndText;
            _overallWidth = 250;
            _captionTextColor = SKColors.Black;
            _captionBackgroundColor = SKColors.CornflowerBlue;
            _captionJustification = TextJustification.Center;
            _captionFontName = "Arial";
            _captionFontSize = 10f;
            _messageTextColor = SKColors.Black;
            _messageBackgroundColor = SKColors.OldLace;
            _messageJustification = TextJustification.Left;
            _messageFontName = "Arial";
            _messageFontSize = 10f;
            _messageIcon = MessageIcon.None;
            _iconFile = string.Empty;
            _iconSize = IconSize.Size24X24;
        }

        /// <summary>
        /// Every setting property below follows the same pattern: an equal value returns early,
        /// otherwise the value is stored and UpdateRequired is set, which raises UpdateStateChanged
        /// once.
        /// </summary>
        public virtual int ID
        {
            get => _id;
            set
            {
                if (_id == value) return;

                _id = value;
                UpdateRequired = true;
            }
        }

        public int MessageSetID
        {
            get => _messageSetID;
            set
            {
                if (_messageSetID == value) return;
                _messageSetID = value;
                UpdateRequired = true;
            }
        }

        public virtual MessageDisplayStyle DisplayStyle
        {
            get => _displayStyle;
            set
            {
                if (_displayStyle == value) return;

                _displayStyle = value;
                UpdateRequired = true;
            }
        }

        public virtual int OverallWidth
        {
            get => _overallWidth;
            set
            {
                if (_overallWidth == value) return;

                _overallWidth = value;
                UpdateRequired = true;
            }
        }
        public virtual bool FitWidth
        {
            get => _fitWidth;
            set
            {
                if (_fitWidth == value) return;

                _fitWidth = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The caption also serves as Name, so changing it raises NameChanged as well, after the
        /// update event.
        /// </summary>
        public virtual string CaptionText
        {
            get => _captionText;
            set
            {
                if (_captionText == value) return;

                _captionText = value;
                UpdateRequired = true;
                OnNameChanged();
            }
        }

        public virtual TextJustification CaptionJustification
        {
            get => _captionJustification;
            set
            {
                if (_captionJustification == value) return;

                _captionJustification = value;
                UpdateRequired = true;
            }
        }

        public virtual SKColor CaptionTextColor
        {
            get => _captionTextColor;
            set
            {
                if (_captionTextColor == value) return;

                _captionTextColor = value;
                UpdateRequired = true;
            }
        }

        public virtual SKColor CaptionBackgroundColor
        {
            get => _captionBackgroundColor;
            set
            {
                if (_captionBackgroundColor == value) return;

                _captionBackgroundColor = value;
                UpdateRequired = true;
            }
        }

        public virtual string CaptionFontName
        {
            get => _captionFontName;
            set
            {
                if (_captionFontName == value) return;

                _captionFontName = value;
                UpdateRequired = true;
            }
        }

        public virtual float CaptionFontSize
        {
            get => _captionFontSize;
            set
            {
                if (_captionFontSize == value) return;

                _captionFontSize = value;
                UpdateRequired = true;
            }
        }

        public virtual string MessageText
        {
            get => _messageText;
            set
            {
                if (_messageText == value) return;

                _messageText = value;
                UpdateRequired = true;
            }
        }

        public virtual TextJustification MessageJustification
        {
            get => _messageJustification;
            set
            {
                if (_messageJustification == value) return;

                _messageJustification = value;
                UpdateRequired = true;
            }
        }

        public virtual SKColor MessageTextColor
        {
            get => _messageTextColor;
            set
            {
                if (_messageTextColor == value) return;

                _messageTextColor = value;
                UpdateRequired = true;
            }
        }

        public virtual SKColor MessageBackgroundColor
        {
            get => _messageBackgroundColor;
            set
            {
                if (_messageBackgroundColor == value) return;

                _messageBackgroundColor = value;
                UpdateRequired = true;
            }
        }

        public virtual string MessageFontName
        {
            get => _messageFontName;
            set
            {
                if (_messageFontName == value) return;

                _messageFontName = value;
                UpdateRequired = true;
            }
        }

        public virtual float MessageFontSize
        {
            get => _messageFontSize;
            set
            {
                if (_messageFontSize == value) return;

                _messageFontSize = value;
                UpdateRequired = true;
            }
        }

        public virtual MessageIcon Icon
        {
            get => _messageIcon;
            set
            {
                if (_messageIcon == value) return;

                _messageIcon = value;
                UpdateRequired = true;
            }
        }

        public virtual string IconFile
        {
            get => _iconFile;
            set
            {
                if (_iconFile == value) return;

                _iconFile = value;
                UpdateRequired = true;
            }
        }

        public virtual IconSize IconSize
        {
            get => _iconSize;
            set
            {
                if (_iconSize == value) return;
                _iconSize = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Name has no setter of its own; it changes only through CaptionText.
        /// </summary>
        public string Name => _captionText;

        /// <summary>
        /// The setter raises UpdateStateChanged on every assignment, even when the value is
        /// unchanged or is false.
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

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, so listeners are not told about the
        /// reset.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        /// <summary>
        /// Visibility is not treated as a setting: changing it neither sets UpdateRequired nor
        /// raises any event.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;

                _isVisible = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// GetInvocationList returns a snapshot array, so removing handlers inside the loop does
        /// not disturb the iteration. A second call finds both events null and does nothing, and
        /// Dispose(false) does nothing at all.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged is not null)
                    foreach (EventHandler item in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        UpdateStateChanged -= item;

                if (NameChanged is not null)
                    foreach (EventHandler item in NameChanged.GetInvocationList().Cast<EventHandler>())
                        NameChanged -= item;
            }
        }
    }
}
