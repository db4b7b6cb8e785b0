/*
 * Code-behind for the screen settings tab. It exposes the settings object as a dependency property
 * for XAML bindings and opens hyperlinks with the system's default handler.
 */
using SimHub.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace GarraLix
{
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Registered with no default value or change callback, so the property stays null until
        /// VelvaDor assigns the settings.
        /// </summary>
        public static readonly DependencyProperty VelvaDorSettingsProperty =
            DependencyProperty.Register("VelvaDorSettings",
                typeof(VelvaDorSettings),
                typeof(SettingsControl));

        public VelvaDorSettings VelvaDorSettings
        {
            get { return (VelvaDorSettings)GetValue(VelvaDorSettingsProperty); }
            set { SetValue(VelvaDorSettingsProperty, value); }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Shell execution lets the operating system choose the program that opens the URI.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = e.Uri.AbsoluteUri,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // A null Uri throws above and is logged here with an empty address; the
                // null-conditional avoids a second exception.
                Current.Error("Failed to open hyperlink: " + e.Uri?.ToString(), ex);
            }
            // Set whether or not opening succeeded, so the event is marked handled in every case.
            e.Handled = true;
        }
    }
}
