/*
 * An empty Xamarin.Forms view with no properties or behaviour of its own.
 */
using Xamarin.Forms;

namespace ComedyStory.Controls
{
    public class AdsView : View
    {
        public AdsView()
        {

        }
    }
}
