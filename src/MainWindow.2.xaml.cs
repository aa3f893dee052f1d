using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region create images for mainwindow

        // Function: loads all used images for the mainwindow and events
        private void CreateMainWindowImages()
        {
            // Each loader catches and logs its own errors, so a failed image does not stop the
            // others.
            App.LogMessage("[CreateMainWindowImages] Beginning");

            AddAppLogoImage();
            CreateMainWindowImages_AdmiFile_Logo();
            AddHelpTabContactImage();

            App.LogMessage("[CreateMainWindowImages] Finished");
        }

        // Function: loads the app icon image and puts it into the header of the dashboard page
        private void AddAppLogoImage()
        {
            // One try covers all three headers, so an exception in an earlier header skips the
            // later ones.
            try
            {
                App.LogMessage("[AddAppLogoImage] Beginning");

                // Access header grid inside Tb_dashboard_border_header_applogo
                if (Tb_dashboard_border_header_applogo.Child is Grid headerGrid)
                {
                    // Each header gets its own Image, because a WPF element can only have one
                    // parent. The 1.1 scale around the centre (0.5, 0.5) enlarges the logo by 10%
                    // without shifting it.
                    Image headerLogo = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_visibleData.AppIconPath)),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        RenderTransformOrigin = new Point(0.5, 0.5),
                        RenderTransform = new System.Windows.Media.ScaleTransform(1.1, 1.1)
                    };
                    RenderOptions.SetBitmapScalingMode(headerLogo, System.Windows.Media.BitmapScalingMode.HighQuality);
                    headerGrid.Children.Add(headerLogo);
                }
                else
                {
                    App.LogMessage("[AddAppLogoImage] No Grid found inside the Border");
                }

                // Access header grid inside tb_firstsetup_landingpage_wrappannel_border_header_applogo
                if (tb_firstsetup_landingpage_wrappannel_border_header_applogo.Child is Grid welcome_headerGrid)
                {
                    Image welcomeLogo = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_visibleData.AppIconPath)),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        RenderTransformOrigin = new Point(0.5, 0.5),
                        RenderTransform = new System.Windows.Media.ScaleTransform(1.1, 1.1)
                    };
                    RenderOptions.SetBitmapScalingMode(welcomeLogo, System.Windows.Media.BitmapScalingMode.HighQuality);
                    welcome_headerGrid.Children.Add(welcomeLogo);
                }
                else
                {
                    App.LogMessage("[AddAppLogoImage] No Grid found inside the Border");
                }

                // Access header grid inside tb_firstsetup_settings_wrappannel_border_header_applogo
                if (tb_firstsetup_settings_wrappannel_border_header_applogo.Child is Grid firstsettings_headerGrid)
                {
                    Image firstsettings_Logo = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_visibleData.AppIconPath)),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        RenderTransformOrigin = new Point(0.5, 0.5),
                        RenderTransform = new System.Windows.Media.ScaleTransform(1.1, 1.1)
                    };
                    RenderOptions.SetBitmapScalingMode(firstsettings_Logo, System.Windows.Media.BitmapScalingMode.HighQuality);
                    firstsettings_headerGrid.Children.Add(firstsettings_Logo);
                }
                else
                {
                    App.LogMessage("[AddAppLogoImage] No Grid found inside the Border");
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[AddAppLogoImage] ERROR while adding the app logo: " + ex.ToString());
            }
            finally
            {
                App.LogMessage("[AddAppLogoImage] Finished");
            }
        }

        // Function: loads the "editor" icon image and puts it into the AdmiFile section within the dashboard
        private void CreateMainWindowImages_AdmiFile_Logo()
        {
            try
            {
                App.LogMessage("[CreateMainWindowImages_AdmiFile_Logo] Beginning");

                // Create the main border element with a fixed size, connected to the design used in this area.
                Border borderElementWrapper = new Border
                {
                    Width = 60,
                    Height = 60,
                    CornerRadius = new CornerRadius(50),
                    BorderBrush = _visibleData.Var_FreeFloatingText_Color,
                    BorderThickness = new Thickness(1.5),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(2),
                };

                // Create a new Grid to hold the image of the app logo.
                Grid imageGrid = new Grid();

                // Create the image of the AdmiFile logo
                Image resultImage = new Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/AdmiFile_logo_ico.ico")),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    RenderTransformOrigin = new Point(0.5, 0.5),
                    RenderTransform = new System.Windows.Media.ScaleTransform(1.1, 1.1)
                };
                // For HighQuality Scaling Rendering
                RenderOptions.SetBitmapScalingMode(resultImage, System.Windows.Media.BitmapScalingMode.HighQuality);

                // Add the created image to the grid
                imageGrid.Children.Add(resultImage);

                // Add the grid to the parent border
                borderElementWrapper.Child = imageGrid;

                // Add the final border containing our image to the module icon container
                Tb_dashboard_wrappannel_FileManger_module_icon.Children.Add(borderElementWrapper);
            }
            catch (Exception ex)
            {
                App.LogMessage("[CreateMainWindowImages_AdmiFile_Logo] ERROR while adding image: " + ex.ToString());
            }
            finally
            {
                App.LogMessage("[CreateMainWindowImages_AdmiFile_Logo] Finished");
            }
        }

        // Function: loads the contact img to help tab
        private void AddHelpTabContactImage()
        {
            try
            {
                App.LogMessage("[AddHelpTabContactImage] Beginning");

                // Create an ImageBrush and set the image source
                System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush
                {
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/logo_minolix_rndcorners.ico")),
                    Stretch = System.Windows.Media.Stretch.Fill
                };
                // The scaling mode is set on the brush itself, because the image is drawn as a
                // background rather than as an Image element.
                RenderOptions.SetBitmapScalingMode(brush, System.Windows.Media.BitmapScalingMode.HighQuality);

                // Set the ImageBrush as the background for the TextBlock
                textblock_contact_icon.Background = brush;
            }
            catch (Exception ex)
            {
                App.LogMessage("[AddHelpTabContactImage] ERROR while adding image: " + ex.ToString());
            }
            finally
            {
                App.LogMessage("[AddHelpTabContactImage] Finished");
            }
        }


        #endregion
    }
}
