using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WPFCustomControls
{
    /// <summary>Axe autour duquel la tuile se retourne.</summary>
    public enum FlipAxis { Horizontal, Vertical }

    /// <summary>
    /// Tuile montrant front ; un clic la retourne autour de l'axe choisi pour montrer back pendant
    /// seconds secondes, puis elle revient. nothingToShow : elle ne se retourne pas.
    /// </summary>
    public class FlippingCustomTile : Grid
    {
        public FlippingCustomTile(double width, double height, UIElement front, UIElement back, FlipAxis axis, int seconds, bool nothingToShow)
        {
            Width = width;
            Height = height;
            Children.Add(front);
            if (nothingToShow)
                return;

            ScaleTransform scale = new ScaleTransform();
            RenderTransform = scale;
            RenderTransformOrigin = new Point(0.5, 0.5);
            DependencyProperty property = axis == FlipAxis.Vertical ? ScaleTransform.ScaleXProperty : ScaleTransform.ScaleYProperty;
            bool turning = false;

            // Referme la tuile (après delay), change de face à mi-tour et la rouvre
            void Turn(UIElement shown, TimeSpan delay, Action then)
            {
                DoubleAnimation close = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.2)) { BeginTime = delay };
                close.Completed += (s, e) =>
                {
                    Children.Clear();
                    Children.Add(shown);
                    DoubleAnimation open = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.2));
                    open.Completed += (s2, e2) => then();
                    scale.BeginAnimation(property, open);
                };
                scale.BeginAnimation(property, close);
            }

            MouseLeftButtonUp += (s, e) =>
            {
                if (turning)
                    return;
                turning = true;
                Turn(back, TimeSpan.Zero, () => Turn(front, TimeSpan.FromSeconds(seconds), () => turning = false));
            };
        }
    }
}
