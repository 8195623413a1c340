/*
 * Shows a message with an OK button and, except for the Okay type, a Cancel button. The full
 * constructor sets the texts, hides Cancel when asked, and wires size and click handlers. Clicks
 * are passed on to the handler properties the caller assigns.
 */
using System;
using IxreVo;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 

    public partial class MessageDialog : ContentView
    {
        public EventHandler CloseButtonEventHandler { get; set; }
        public EventHandler CancelButtonEventHandler { get; set; }

        public string TextInputResult { get; set; }
        public enum DialogType {NotSet, Okay, OkayCancel }
        /// <summary>
        /// Sets no text and wires no handlers, so clicks and resizing trigger nothing from this
        /// view.
        /// </summary>
        public MessageDialog()
        {
            InitializeComponent();

        } 

        /// <summary>
        /// Okay hides Cancel and pushes OK to the end; the other types leave both buttons
        /// unchanged.
        /// </summary>
        public MessageDialog(string messageText, string cancelButtonText = "Cancel", string closeButtonText = "OK", DialogType dialogType = DialogType.OkayCancel)
        {
            InitializeComponent();
            CloseButton.Text = closeButtonText;
            CancelButton.Text = cancelButtonText;
            MessageLabel.Text = messageText;

            switch (dialogType)
            {
                case DialogType.Okay:
                    CancelButton.IsVisible = false;
                    CloseButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                    break;
                case DialogType.OkayCancel:
                    break;
            }
           
            this.SizeChanged += Sizing; 
            CloseButton.Clicked += CloseButton_Clicked;  
            CancelButton.Clicked += CancelButton_Clicked;  
        }

        /// <summary>
        /// A view taller than wide gives the content two thirds of its width, otherwise half: a
        /// width of 600 yields 400 or 300.
        /// </summary>
        void Sizing(object sender, EventArgs args)
        {
            var dialog = (MessageDialog)sender;
         
            if (this.Height > this.Width)
                dialog.Content.WidthRequest = Width / 1.5;
            else
                dialog.Content.WidthRequest = Width / 2;
             
        }

        void CloseButton_Clicked(object sender, EventArgs e)
        {

            // Input is ignored while the caller's handler runs; an unassigned handler is skipped.
            this.InputTransparent = true;
            CloseButtonEventHandler?.Invoke(this, e); 
            this.InputTransparent = false;
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {

            this.InputTransparent = true;
            CancelButtonEventHandler?.Invoke(this, e); 
            this.InputTransparent = false;
        }


    }
}
