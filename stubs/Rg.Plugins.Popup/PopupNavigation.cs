// Stand-in for Rg.Plugins.Popup's PopupNavigation: a real stack of popup pages. The phone stand-in
// listens to Pushed and Popped to show the top popup and to send Appearing/Disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupPage> Pushed;
        event EventHandler<PopupPage> Popped;
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        sealed class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();
            bool leaving;

            public event EventHandler<PopupPage> Pushed;
            public event EventHandler<PopupPage> Popped;

            public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                    throw new ArgumentNullException(nameof(page));
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already.");
                // As on the phone, the popup takes the main page as parent, so it finds the
                // application's resources.
                page.Parent = Application.Current?.MainPage;
                stack.Add(page);
                Pushed?.Invoke(this, page);
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                // On the phone a popped page leaves the stack only after its closing animation, so
                // a second pop in the same turn of the main thread pops that page again: no error.
                if (stack.Count == 0 && leaving)
                    return Task.CompletedTask;
                if (stack.Count == 0)
                    throw new InvalidOperationException("No page in the popup stack.");
                leaving = true;
                Device.BeginInvokeOnMainThread(() => leaving = false);
                Remove(stack[stack.Count - 1]);
                return Task.CompletedTask;
            }

            public Task PopAllAsync(bool animate = true)
            {
                while (stack.Count > 0)
                    Remove(stack[stack.Count - 1]);
                return Task.CompletedTask;
            }

            void Remove(PopupPage page)
            {
                stack.Remove(page);
                page.Parent = null;
                Popped?.Invoke(this, page);
            }
        }
    }
}
