using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IxnoVio
{
    public class Animations
    {
        /// <summary>
        /// Each WithCompletion method returns a task that finishes when its animation ends.
        /// SetResult would throw if Completed fired twice; each call creates a new animation, so it
        /// fires once.
        /// </summary>
        public static Task FadeInAnimationWithCompletion(UIElement element)
        {
            var tcs = new TaskCompletionSource<bool>();

            var fadeInAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(2)
            };
            fadeInAnimation.Completed += (s, e) => tcs.SetResult(true);

            var storyboard = new Storyboard();
            Storyboard.SetTarget(fadeInAnimation, element);
            Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeInAnimation);
            // Begin with no containing object uses the target set through SetTarget. The animation
            // holds Opacity at 1 afterwards, so direct assignments to Opacity have no visible
            // effect until it is removed.
            storyboard.Begin();

            return tcs.Task;
        }

        public static Task FadeOutAnimationWithCompletion(UIElement element)
        {
            var tcs = new TaskCompletionSource<bool>();

            var fadeOutAnimation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(1)
            };
            fadeOutAnimation.Completed += (s, e) => tcs.SetResult(true);

            var storyboard = new Storyboard();
            Storyboard.SetTarget(fadeOutAnimation, element);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeOutAnimation);
            storyboard.Begin();

            return tcs.Task;
        }

        /// <summary>
        /// Dims the window between 0.85 and 1 rather than hiding it; it returns no task, so callers
        /// cannot wait for it to finish.
        /// </summary>
        public static void FadeHalfInAnimation(Window window)
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation fadeInAnimation = new DoubleAnimation()
            {
                From = 0.85,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };

            Storyboard.SetTarget(fadeInAnimation, window);
            Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeInAnimation);
            storyboard.Begin(window);
        }

        public static Task FadeHalfInAnimationWithCompletion(UIElement element)
        {
            var tcs = new TaskCompletionSource<bool>();

            var fadeInAnimation = new DoubleAnimation
            {
                From = 0.85,
                To = 1,
                Duration = TimeSpan.FromSeconds(2)
            };
            fadeInAnimation.Completed += (s, e) => tcs.SetResult(true);

            var storyboard = new Storyboard();
            Storyboard.SetTarget(fadeInAnimation, element);
            Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeInAnimation);
            storyboard.Begin();

            return tcs.Task;
        }

        public static void FadeHalfOutAnimation(Window window)
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation fadeOutAnimation = new DoubleAnimation()
            {
                From = 1,
                To = 0.85,
                Duration = TimeSpan.FromSeconds(0.5)
            };

            Storyboard.SetTarget(fadeOutAnimation, window);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeOutAnimation);
            storyboard.Begin(window);
        }

        public static Task FadeHalfOutAnimationWithCompletion(UIElement element)
        {
            var tcs = new TaskCompletionSource<bool>();

            var fadeOutAnimation = new DoubleAnimation
            {
                From = 1,
                To = 0.85,
                Duration = TimeSpan.FromSeconds(1)
            };
            fadeOutAnimation.Completed += (s, e) => tcs.SetResult(true);

            var storyboard = new Storyboard();
            Storyboard.SetTarget(fadeOutAnimation, element);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeOutAnimation);
            storyboard.Begin();

            return tcs.Task;
        }

        // Hide/Show hidden SelectTabs
        public static void AnimateFadeInTabVisibility(TabItem tab)
        {
            DoubleAnimation fadeIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            tab.BeginAnimation(UIElement.OpacityProperty, fadeIn);
            tab.IsEnabled = true;
            tab.Visibility = Visibility.Visible;
        }

        public static void AnimateFadeOutTabVisibility(TabItem tab)
        {
            DoubleAnimation fadeOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            // Collapse only after the fade, otherwise the tab would vanish at once with no visible
            // animation.
            fadeOut.Completed += (sender, e) =>
            {
                tab.IsEnabled = false;
                tab.Visibility = Visibility.Collapsed;
            };
            // BeginAnimation replaces any running opacity animation on this tab, so a fade-in
            // started right after this stops the fade-out, and its Completed handler never runs.
            tab.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        }

        public static void AnimateFadeInButtonVisibility(Button button)
        {
            DoubleAnimation fadeIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            button.BeginAnimation(UIElement.OpacityProperty, fadeIn);
            button.IsEnabled = true;
            button.Visibility = Visibility.Visible;
        }

        public static void AnimateFadeOutButtonVisibility(Button button)
        {
            DoubleAnimation fadeOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            // Same ordering rule as the tab fade-out: disable and collapse only once the button is
            // invisible.
            fadeOut.Completed += (sender, e) =>
            {
                button.IsEnabled = false;
                button.Visibility = Visibility.Collapsed;
            };
            button.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        }

        /// <summary>
        /// Fades the element out while moving it up 200 device-independent pixels over 0.5 s, then
        /// collapses and disables it before calling onCompleted. Any RenderTransform the element
        /// had is replaced.
        /// </summary>
        public static void FadeOutAndSlideUp(UIElement element, Action onCompleted = null)
        {
            element.Opacity = 1;
            element.RenderTransform = new TranslateTransform();

            var fadeOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.5)
            };

            var slideUp = new DoubleAnimation
            {
                From = 0,
                To = -200,
                Duration = TimeSpan.FromSeconds(0.5)
            };

            // Replaces the transform assigned above; only this instance is animated, because
            // slideUp targets it directly.
            var transform = new TranslateTransform();
            element.RenderTransform = transform;

            var storyboard = new Storyboard
            {
                Children = { fadeOut, slideUp }
            };

            Storyboard.SetTarget(fadeOut, element);
            // Targeting the transform object avoids a property path like RenderTransform.Y, which
            // would depend on which transform the element holds at run time.
            Storyboard.SetTarget(slideUp, transform); // use the *local* transform here
            Storyboard.SetTargetProperty(fadeOut, new PropertyPath(UIElement.OpacityProperty));
            Storyboard.SetTargetProperty(slideUp, new PropertyPath(TranslateTransform.YProperty));

            // onCompleted runs only after the element is collapsed, so callers see the final
            // state.
            storyboard.Completed += (s, e) =>
            {
                element.Visibility = Visibility.Collapsed;
                element.IsEnabled = false;
                onCompleted?.Invoke();
            };

            storyboard.Begin();
        }
    }
}
