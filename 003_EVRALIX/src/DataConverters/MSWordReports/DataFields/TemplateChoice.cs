using System;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Project;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
	/// <summary>
	/// Implements a TemplateChoice object.
	/// </summary>
	public class TemplateChoice
	{
		/// <summary>
		/// Occurs when the 'UpdateRequired' property changes.
		/// </summary>
		public event EventHandler? UpdateStateChanged;

		/// <summary>
		/// Raises the 'UpdateStateChanged' event.
		/// </summary>
		/// <param name="e">an <see cref="EventArgs"/> that contains the event data.</param>
		protected void OnUpdateStateChanged(System.EventArgs e)
		{
			// Raised on every UpdateRequired assignment, even when the value does not change.
			UpdateStateChanged?.Invoke(this, e);
		}

		private string _filename;

		/// <summary>
		/// Gets or sets the Filename of the this TemplateChoice.
		/// </summary>
		/// <value>The Filename must be an valid TRD file.</value>
		public string Filename
		{
			get { return _filename; }
			set
			{
				// Setters raise UpdateRequired only when the stored value actually changes.
				if (_filename == value)
					return;

				_filename = value;
				UpdateRequired = true;
			}
		}
		
		private ChoiceTemplateType _choiceType;

		/// <summary>
		/// Gets or sets the Choice Type of this TemplateChoice.
		/// </summary>
		public ChoiceTemplateType ChoiceType
		{
			get { return _choiceType; }
			set
			{
				if (_choiceType == value)
					return;

				_choiceType = value;
				UpdateRequired = true;
			}
		}

		private string _value;

		/// <summary>
		/// Gets or sets the Value of this TemplateChoice
		/// </summary>
		public string Value
		{
			get { return _value; }
			set
			{
				if (_value == value)
					return;

				_value = value;
				UpdateRequired = true;
			}
		}

		private bool _updateRequired;

		/// <summary>
		/// Gets or sets a boolean value indicating that this TemplateChoice must
		/// be updated.
		/// </summary>
		public bool UpdateRequired
		{
			// Unlike the other setters, this one always raises the event, including when set to
			// false.
			get { return _updateRequired; }
			set
			{
				_updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Resets the 'UpdateRequired' flag without appling data.
		/// </summary>
		public void ResetUpdateRequired()
		{
			// Clears the flag without raising UpdateStateChanged, so listeners are not told.
			_updateRequired = false;
		}

		/// <summary>
		/// Gets a <see cref="DataFieldCollection"/> object that contains the Data Fields to
		/// use in this TemplateChoice.
		/// </summary>
		public DataFieldCollection Fields { get; private set; } = new DataFieldCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateChoice"/> class.
        /// </summary>
        public TemplateChoice()
		{

		}
	}
}
