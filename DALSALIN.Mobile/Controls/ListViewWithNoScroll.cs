/*
 * A list view built with element recycling whose tap handler resets SelectedItem to null after
 * each tap, so no row stays selected. Its code matches CustomListView line for line, and nothing
 * here turns off scrolling.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.Controls
{
    public class ListViewWithNoScroll : ListView
    {
        bool _pageVisible = false;

        public ListViewWithNoScroll() : base(ListViewCachingStrategy.RecycleElement)
        {
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SelectedItem = null;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Renderer changes alternate between attaching and detaching the tap handler. The flag
            // records which state applies, so the handler is never attached twice in a row.
            if (propertyName == "Renderer")
            {
                if (!_pageVisible)
                {
                    this.ItemTapped += Handle_ItemTapped;
                    _pageVisible = true;
                }
                else
                {
                    this.ItemTapped -= Handle_ItemTapped;
                    _pageVisible = false;
                }
            }
        }
    }
}
