/*
 * Subscribes once to the current Application's PageAppearing. On each appearance it walks that
 * page's logical tree depth first and raises Loaded on every effect it finds that has not yet
 * fired.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// Raises Loaded once, the first time the page holding its element appears (popup pages
    /// included), with the element as sender.
    /// </summary>
    public class ViewLifecycleEffect : RoutingEffect
    {
        /// <summary>
        /// Only one application is subscribed at a time. An effect created under a different
        /// Application.Current moves the handler to it, and one created while there is no current
        /// application subscribes nothing.
        /// </summary>
        static Application watched;
        bool loaded;

        public event EventHandler Loaded;

        public ViewLifecycleEffect() : base("IxreVo.ViewLifecycleEffect")
        {
            Application app = Application.Current;
            if (app != null && app != watched)
            {
                if (watched != null)
                {
                    watched.PageAppearing -= PageAppearing;
                }
                watched = app;
                app.PageAppearing += PageAppearing;
            }
        }

        static void PageAppearing(object sender, Page page)
        {
            SendLoaded(page);
        }

        static void SendLoaded(Element element)
        {
            // Both lists are copied, so a Loaded handler can add or remove effects or children
            // during the walk without breaking it.
            foreach (ViewLifecycleEffect effect in element.Effects.OfType<ViewLifecycleEffect>().ToList())
            {
                if (!effect.loaded)
                {
                    effect.loaded = true;
                    effect.Loaded?.Invoke(element, EventArgs.Empty);
                }
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                SendLoaded(child);
            }
        }
    }
}
