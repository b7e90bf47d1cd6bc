/*
 * A WebView subclass that adds nothing to the base Xamarin.Forms WebView.
 */
using Xamarin.Forms;

namespace ComedyStory.Controls
{
    public class TransparentWebView : WebView
    {
        public TransparentWebView()
        {

        }
    }
}
