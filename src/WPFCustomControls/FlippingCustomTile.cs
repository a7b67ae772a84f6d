using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFCustomControls
{
    public enum FlipAxis { Horizontal, Vertical }

    public class FlippingCustomTile : Grid
    {
        public FlippingCustomTile(double width, double height, UIElement front, UIElement back, FlipAxis axis, int seconds, bool nothingToShow)
        {
            throw new NotImplementedException();
        }
    }
}
