/*
 * Turns press and release calls into a fade of the owning ViewButtonBase's overlay and a click.
 * The constructor attaches handlers to the Pressed and Released delegate fields. OnPressed and
 * OnReleased invoke those handlers unless the owner reports ClickDisabled, so ViewButtonControl
 * must be assigned before either is called.
 */
using System;
using Xamarin.Forms;

namespace IxreVo
{
    public class ButtonBase : Button
    {
        public EventHandler Pressed;
        public EventHandler Released;
        public bool draggedAway;

        public ViewButtonBase ViewButtonControl { get; set; }
        public bool ClickDisabled { get { return ViewButtonControl.ClickDisabled; } }
        public bool ShowAnimation = true;

        public ButtonBase()
        {
            Pressed += async (sender, e) =>
            {
                try
                {
                    // Fades to 0.6 opacity over 50 ms; any exception from it is caught below, so
                    // none escapes the async lambda.
                    if (ShowAnimation)
                        await ViewButtonControl._overlay.FadeTo(.6, 50);
                }
                catch (Exception)
                {

                }
            };

            Released += async (sender, e) =>
            {
                try
                {
                    // The click is sent only after this fade back to 0 has completed.
                    if (ShowAnimation)
                        await ViewButtonControl._overlay.FadeTo(0, 50);

                    // A release after draggedAway was set sends no click; the flag is then cleared
                    // so the next press starts fresh.
                    if (!draggedAway)
                    {
                        ViewButtonControl.SendClicked();
                    }

                    draggedAway = false;
                }
                catch (Exception)
                {

                }
            };
        }

        public virtual void OnPressed()
        {
            if (ClickDisabled)
                return;

            Pressed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnReleased()
        {
            if (ClickDisabled)
                return;

            Released?.Invoke(this, EventArgs.Empty);
        }
    }
}
