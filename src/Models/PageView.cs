/*
 * Bundles a ContentView with an integer category and a scroll value; the constructor stores each
 * as given and sets scroll to 0 when omitted.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Models
{
    public class PageView
    {
        // Properties

        public ContentView contentView { get; set; }
        public int category { get; set; }
        public double scroll { get; set; }

        // Constructors

        public PageView(ContentView contentView, int category, double scroll = 0)
        {
            this.contentView = contentView;
            this.category = category;
            this.scroll = scroll;
        }
    }
}
