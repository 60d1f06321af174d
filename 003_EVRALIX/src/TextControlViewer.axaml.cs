/*
 * A user control that shows plain text in its textBox and keeps rich text, a file name and a byte
 * array as stored properties. Only LoadPlainText and the Text setter change what is displayed; the
 * other load methods just assign their property.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using Microsoft.Win32;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Controls.Documents;
using DocumentFormat.OpenXml.Wordprocessing;
using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Media.Imaging;

namespace EVRALIX
{
    public partial class TextControlViewer : UserControl
    {
        public string Text
        {
            get => textBox.Text!;
            set => textBox.Text = value;

        }
        public string RtfText { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public byte[] Data { get; set; } = [];

        public TextControlViewer()
        {
            // Loads the XAML and creates textBox, which Text and LoadPlainText read and write.
            InitializeComponent();
        }

        public event EventHandler? TextChanged;

        private void OnTextChanged()
        {
            TextChanged?.Invoke(this, EventArgs.Empty);
        }


        public void LoadPlainText(string text)
        {
            textBox.Text = text;
        }

        public void LoadRichText(string rtfText)
        {
            // Stores the string only; nothing here parses or displays it.
            this.RtfText = rtfText;
        }

        public void LoadFile(string filename)
        { 
            this.Filename = filename;
        }

        public void LoadBinaryData(byte[] data)
        { 
            this.Data = data;
        }
    }
}
