/*
 * Backs a user control whose styled properties expose text, foreground brush, a redline flag, a
 * revert command with its parameter, and text box settings for callers to bind. Text binds two-way
 * by default, so edits made in the control flow back to the bound source. The constructor loads
 * the markup and then sets a default tooltip text. Each change to TextWrapping rewrites
 * VerticalContentAlignment, so wrapped text sits at the top and single-line text stays centred.
 */
using Avalonia;
using Avalonia.Controls;
using System.Windows.Input;

namespace DesignViewer.Controls
{
	public partial class RedlineTextBox : UserControl
	{
		/// <summary>
		/// Defaults to TwoWay, so a binding on Text with no explicit mode writes changes back to
		/// its source; the registered default is an empty string, not null.
		/// </summary>
		public static readonly StyledProperty<string> TextProperty =
			AvaloniaProperty.Register<RedlineTextBox, string>(
				nameof(Text),
				defaultValue: string.Empty,
				defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

		public string Text
		{
			get => GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public static readonly StyledProperty<Avalonia.Media.IBrush> TextForegroundProperty =
			AvaloniaProperty.Register<RedlineTextBox, Avalonia.Media.IBrush>(
				nameof(TextForeground),
				defaultValue: Avalonia.Media.Brushes.Black);

		public Avalonia.Media.IBrush TextForeground
		{
			get => GetValue(TextForegroundProperty);
			set => SetValue(TextForegroundProperty, value);
		}

		public static readonly StyledProperty<bool> HasRedlineProperty =
			AvaloniaProperty.Register<RedlineTextBox, bool>(
				nameof(HasRedline),
				defaultValue: false);

		public bool HasRedline
		{
			get => GetValue(HasRedlineProperty);
			set => SetValue(HasRedlineProperty, value);
		}

		public static readonly StyledProperty<ICommand?> RevertCommandProperty =
			AvaloniaProperty.Register<RedlineTextBox, ICommand?>(
				nameof(RevertCommand),
				defaultValue: null);

		public ICommand? RevertCommand
		{
			get => GetValue(RevertCommandProperty);
			set => SetValue(RevertCommandProperty, value);
		}

		public static readonly StyledProperty<object?> RevertCommandParameterProperty =
			AvaloniaProperty.Register<RedlineTextBox, object?>(
				nameof(RevertCommandParameter),
				defaultValue: null);

		public object? RevertCommandParameter
		{
			get => GetValue(RevertCommandParameterProperty);
			set => SetValue(RevertCommandParameterProperty, value);
		}

		public static readonly StyledProperty<bool> AcceptsReturnProperty =
			AvaloniaProperty.Register<RedlineTextBox, bool>(
				nameof(AcceptsReturn),
				defaultValue: false);

		public bool AcceptsReturn
		{
			get => GetValue(AcceptsReturnProperty);
			set => SetValue(AcceptsReturnProperty, value);
		}

		public static readonly StyledProperty<Avalonia.Media.TextWrapping> TextWrappingProperty =
			AvaloniaProperty.Register<RedlineTextBox, Avalonia.Media.TextWrapping>(
				nameof(TextWrapping),
				defaultValue: Avalonia.Media.TextWrapping.NoWrap);

		public Avalonia.Media.TextWrapping TextWrapping
		{
			get => GetValue(TextWrappingProperty);
			set => SetValue(TextWrappingProperty, value);
		}

		public static readonly StyledProperty<bool> IsReadOnlyProperty =
			AvaloniaProperty.Register<RedlineTextBox, bool>(
				nameof(IsReadOnly),
				defaultValue: false);

		public bool IsReadOnly
		{
			get => GetValue(IsReadOnlyProperty);
			set => SetValue(IsReadOnlyProperty, value);
		}

		/// <summary>
		/// The Center default matches the NoWrap default of TextWrapping. OnPropertyChanged
		/// overwrites this value on every TextWrapping change, so a value set directly lasts only
		/// until the next wrapping change.
		/// </summary>
		public static readonly StyledProperty<Avalonia.Layout.VerticalAlignment> VerticalContentAlignmentProperty =
			AvaloniaProperty.Register<RedlineTextBox, Avalonia.Layout.VerticalAlignment>(
				nameof(VerticalContentAlignment),
				defaultValue: Avalonia.Layout.VerticalAlignment.Center);

		public Avalonia.Layout.VerticalAlignment VerticalContentAlignment
		{
			get => GetValue(VerticalContentAlignmentProperty);
			set => SetValue(VerticalContentAlignmentProperty, value);
		}

		public static readonly StyledProperty<string> ToolTipTextProperty =
			AvaloniaProperty.Register<RedlineTextBox, string>(
				nameof(ToolTipText),
				defaultValue: string.Empty);

		public string ToolTipText
		{
			get => GetValue(ToolTipTextProperty);
			set => SetValue(ToolTipTextProperty, value);
		}

		public RedlineTextBox()
		{
			InitializeComponent();
			// Assigned as a local value after InitializeComponent, replacing the empty registered
			// default; callers can still set ToolTipText afterwards.
			ToolTipText = "Revert to original value";
		}

		protected override void OnPropertyChanged(Avalonia.AvaloniaPropertyChangedEventArgs change)
		{
			// The base call runs first so Avalonia's own handling of every property change is
			// kept.
			base.OnPropertyChanged(change);
			if (change.Property == TextWrappingProperty)
			{
				// NoWrap gives Center; any other mode, such as Wrap, gives Top. The cast and the
				// null-forgiving operator rely on this branch running only for
				// TextWrappingProperty, whose new value is a TextWrapping member.
				VerticalContentAlignment = (Avalonia.Media.TextWrapping)change.NewValue! == Avalonia.Media.TextWrapping.NoWrap ? Avalonia.Layout.VerticalAlignment.Center : Avalonia.Layout.VerticalAlignment.Top;
			}
		}
	}
}
