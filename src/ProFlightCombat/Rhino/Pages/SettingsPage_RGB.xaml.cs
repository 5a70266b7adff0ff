/*
 * Tracks connected stick and throttle hardware, assembles each one from separately arriving HID
 * and bulk-endpoint interfaces, and feeds the devices of one group to the stick and throttle
 * settings panels and the LED properties overlay. The constructor registers the supported
 * vendor/product IDs and subscribes to both device listeners. OnApplyTemplate then enumerates
 * existing devices and starts listening. Every add or remove handler edits m_rhinoDevices under a
 * lock on that list and then calls UpdateSelectedDevices, which prunes empty devices and refills
 * the panels. The shared m_groupId decides which devices receive colour, brightness and EEPROM
 * saves and whose change events reach the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zalvazo;
using Zalvazo.Devices;
using Zalvazo.Helpers;
using Zalvazo.Devices.WinUSB;
using ProfileEditorForms;
using ProFlightCombat.Rhino.Devices;
using X_56_Rhino;
using X_56_Rhino.Pages;

namespace ProFlightCombat.Rhino.Pages
{
    public partial class SettingsPage_RGB : UserControl
    {
        /// <summary>
        /// Product IDs matched against device.HidReport.Pid in UpdateSelectedDevices to route a
        /// composite device to the stick or throttle panel; they are also packed with the vendor ID
        /// into m_supportedDevices.
        /// </summary>
        const UInt16 StickPid = 0x2221;
        const UInt16 ThrottlePid = 0xa221;

        /// <summary>
        /// Listener for bulk-endpoint interfaces; its events attach or detach the bulk part of a
        /// composite device.
        /// </summary>
        DeviceList m_bulkDevices;
        /// <summary>
        /// Listener for HID interfaces; each supported one is offered to composite devices as a
        /// control or as a HID report.
        /// </summary>
        DeviceList m_hidDevices;
        /// <summary>
        /// Used by the removal, group, brightness and colour handlers to run UpdateSelectedDevices
        /// and the view updates through MakeThreadSafe.
        /// </summary>
        Threading m_threadHelper = new Threading();
        /// <summary>
        /// Packed IDs built by GenerateDeviceId; IsSupportedDevice filters every arriving interface
        /// against this list.
        /// </summary>
        List<UInt32> m_supportedDevices = new List<UInt32>();
        /// <summary>
        /// Composite devices built from interfaces that arrive one at a time; the list itself is
        /// the lock object shared by the device handlers and UpdateSelectedDevices.
        /// </summary>
        List<X56RhinoDevice> m_rhinoDevices = new List<X56RhinoDevice>();
        /// <summary>
        /// Wraps m_rhinoDevices rather than a copy of it, so it reflects later additions and
        /// removals.
        /// </summary>
        ReadOnlyCollection<X56RhinoDevice> m_rhinoDevicesReadOnly;
        /// <summary>
        /// Group the page edits; Guid.Empty means none is chosen yet, and UpdateSelectedDevices
        /// then adopts the group of the first complete stick or throttle it meets.
        /// </summary>
        Guid m_groupId = Guid.Empty;
        /// <summary>
        /// Set by UpdateLedBrightness; Event_LedBrightness_MouseLeave sends the EEPROM save only
        /// when it is true and then clears it.
        /// </summary>
        Boolean m_brightnessUpdated = false;

        public event EventHandler StickSelected;
        public event EventHandler ThrottleSelected;

        /// <summary>
        /// Only wires events and state here; enumeration and listening wait for OnApplyTemplate, so
        /// the child controls already exist when device events begin to arrive.
        /// </summary>
        public SettingsPage_RGB()
        {
            // This call is required by the Visual Designer.
            InitializeComponent();

            // Add support for the devices
            m_supportedDevices.Add( GenerateDeviceId(0x0738, StickPid) );
            m_supportedDevices.Add( GenerateDeviceId(0x0738, ThrottlePid) );

            // Subscribe to the loaded event
            Loaded += Event_SettingsPage_Loaded;

            // Create a read only collection
            m_rhinoDevicesReadOnly = new ReadOnlyCollection<X56RhinoDevice> (m_rhinoDevices);

            // Set up our device listeners
            m_bulkDevices = new DeviceList (DataBulkEndpointDevice.InterfaceGuid);
            m_hidDevices = new DeviceList (HidDevice.InterfaceGuid);
            m_bulkDevices.OnDeviceAdded += Event_BulkDevices_OnDeviceAdded;
            m_bulkDevices.OnDeviceRemoved += Event_BulkDevices_OnDeviceRemoved;
            m_hidDevices.OnDeviceAdded += Event_HidDevices_OnDeviceAdded;
            m_hidDevices.OnDeviceRemoved += Event_HidDevices_OnDeviceRemoved;

            // Set up default brightness
            m_groupId = STCommandLineArgs.GroupId;
            // The group ID from the command line preselects which group of devices the page edits;
            // the enabled state set here is recomputed by every UpdateSelectedDevices call.
            w_LedProperties.IsEnabled = true;

            // Subscribe to the controls events
            w_deviceSelect.StickSelected += Event_StickSelected;
            w_deviceSelect.ThrottleSelected += Event_ThrottleSelected;
        }

        /// <summary>
        /// Calls UpdateSelectedDevices while m_rhinoDevices is still empty, which disables the LED
        /// properties button until a complete stick or throttle in the group turns up, and only
        /// then enumerates and listens on each list.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Update our selected devices
            UpdateSelectedDevices();

            // Get our device information
            m_bulkDevices.EnumerateExistingDevices();
            m_bulkDevices.StartListen();
            m_hidDevices.EnumerateExistingDevices();
            m_hidDevices.StartListen();
        }

        public void ApplyLocalizationStrings()
        {
            // The localized text is upper-cased and given a trailing " //" separator.
            w_deviceSelect.Title = Localize.SelectDeviceToModify.ToUpper() + " //";
            w_stickSettings.ApplyLocalizationStrings();
            w_throttleSettings.ApplyLocalizationStrings();
            w_LedProperties.Content = Localize.LEDBrightness.ToUpper();
        }

        /// <summary>
        /// Puts the vendor ID in the high 16 bits and the product ID in the low 16 bits; for
        /// example vid 0x0738 and pid 0x2221 give 0x07380000 + 0x2221 = 0x07382221, and since pid
        /// is below 0x10000 the sum never carries into the vendor bits.
        /// </summary>
        UInt32 GenerateDeviceId(UInt16 vid, UInt16 pid)
        {
            return (UInt32)((vid << 16) + pid);
        }

        /// <summary>
        /// Passing null to BeginAnimation removes any running animation on that property so its
        /// local value shows again; called on each Loaded event.
        /// </summary>
        void ResetAnimations()
        {
            w_stickSettings.BeginAnimation(UIElement.VisibilityProperty, null);
            w_throttleSettings.BeginAnimation(UIElement.VisibilityProperty, null);
            w_deviceSelectGrid.BeginAnimation(UIElement.VisibilityProperty, null);
            w_deviceSelectGrid.BeginAnimation(UIElement.OpacityProperty, null);
        }


        /// <summary>
        /// Packs the device's IDs the same way as the constructor; the add handlers ignore every
        /// interface that fails this check.
        /// </summary>
        Boolean IsSupportedDevice (Device device)
        {
            Boolean bReturn = false;
            UInt32 deviceId = GenerateDeviceId (device.Vid, device.Pid);

            if (m_supportedDevices.Contains (deviceId))
            {
                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>
        /// Subscribes the page to the new device's group, brightness and colour events;
        /// DestroyRhinoDevice removes the same three handlers before disposing, so the two methods
        /// must stay matched.
        /// </summary>
        private RhinoDevice CreateRhinoDevice( UInt16 vid, UInt16 pid ) {
          X56RhinoDevice newDevice = new X56RhinoDevice( vid, pid );
          newDevice.GroupIdChanged += Event_RhinoDevice_GroupIdChanged;
          newDevice.BrightnessChanged += Event_RhinoDevice_BrightnessChanged;
          newDevice.ColourChanged += Event_RhinoDevice_ColourChanged;
          return newDevice;
        }

        private void DestroyRhinoDevice( X56RhinoDevice device ) {
          device.GroupIdChanged -= Event_RhinoDevice_GroupIdChanged;
          device.BrightnessChanged -= Event_RhinoDevice_BrightnessChanged;
          device.ColourChanged -= Event_RhinoDevice_ColourChanged;
          device.Dispose();
        }

        void UpdateViewBrightness (Object [] args)
        {
          // do nothing with brightness now.
        }

        /// <summary>
        /// args carries the R, G and B bytes boxed by Event_RhinoDevice_ColourChanged in that
        /// order; alpha is always set to 255.
        /// </summary>
        void UpdateViewColour (Object [] args)
        {

          w_LedPropertiesOverlay.w_LedProperties.CurrentColour = new Color() { A = 255, R = (Byte)(args [0]), G = (Byte)(args [1]), B = (Byte)(args [2]) };

        }

        /// <summary>
        /// Writes the value to each device in the current group and marks it as changed, so the
        /// next Event_LedBrightness_MouseLeave sends the EEPROM save.
        /// </summary>
        void UpdateLedBrightness (Int32  value)
        {
          m_brightnessUpdated = true;
          // store the brightness value for the supplied group ID
          foreach (X56RhinoDevice device in m_rhinoDevices)
          {
            if (device.GroupId == m_groupId)
              {
                device.Brightness = value;
              }
          }
        }

        /// <summary>
        /// Gives the overlay the whole device list and the button that opened it, then hides that
        /// button while the overlay is visible.
        /// </summary>
        void Event_ShowLedProperties( Object sender, RoutedEventArgs eventArgs )
        {
            w_LedPropertiesOverlay.Visibility = Visibility.Visible;
            w_LedPropertiesOverlay.Opacity = 1;
            w_LedPropertiesOverlay.Device = m_rhinoDevices;
            w_LedPropertiesOverlay.PropertiesButton = w_LedProperties;
            w_LedProperties.Visibility = Visibility.Hidden;
            w_LedProperties.Opacity = 0.0;
        }

      void Event_CloseLedProperties()
      {
            w_LedPropertiesOverlay.Visibility = Visibility.Hidden;
            w_LedPropertiesOverlay.Opacity = 0.0;
      }


        /// <summary>
        /// Only devices whose GroupId equals m_groupId receive the colour; others in the list keep
        /// their own.
        /// </summary>
        void UpdateLedColour(Color colour)
        {
            // store the colour value for the supplied group ID
            foreach (X56RhinoDevice device in m_rhinoDevices)
            {
                if (device.GroupId == m_groupId)
                {
                  device.Colour = colour;
                }
            }
        }

        /// <summary>
        /// Sends the save-to-EEPROM feature report to each device of the current group that has a
        /// control interface.
        /// </summary>
        void SendSaveToAllDevices()
        {
            foreach (X56RhinoDevice device in m_rhinoDevices)
            {
                // Devices without a control interface cannot receive the feature report, so they
                // are skipped.
                if (device.Control != null && device.GroupId == m_groupId)
                {
                    device.Control.SetFeature (FeatureIds.SaveToEepromPacket());
                }
            }
        }

        /// <summary>
        /// Recomputes which composite devices back the two panels. It first clears a panel whose
        /// device is incomplete or, once a group is set, belongs to another group. Then, under the
        /// lock, it drops empty devices and walks the complete ones; an empty panel takes the first
        /// device of its product ID in the group. The LED button ends up enabled only if at least
        /// one complete stick or throttle in the group was found.
        /// </summary>
        void UpdateSelectedDevices()
        {
                if (w_stickSettings.Device != null && w_stickSettings.Device.IsComplete == false)
                {
                    w_stickSettings.Device = null;
                }

                if (w_throttleSettings.Device != null && w_throttleSettings.Device.IsComplete == false)
                {
                    w_throttleSettings.Device = null;
                }

                if (m_groupId != Guid.Empty && w_stickSettings.Device != null && w_stickSettings.Device.GroupId != m_groupId)
                {
                    w_stickSettings.Device = null;
                }

                if (m_groupId != Guid.Empty && w_throttleSettings.Device != null && w_throttleSettings.Device.GroupId != m_groupId)
                {
                    w_throttleSettings.Device = null;
                }

                Boolean bEnableBrightnessButton = false;

            lock (m_rhinoDevices)
              {
                // Iterates a ToArray snapshot so that removing empty devices from m_rhinoDevices
                // inside the loop does not break the enumeration.
                foreach (X56RhinoDevice device in m_rhinoDevices.ToArray())
                {
                    if (device.IsEmpty)
                    {
                        DestroyRhinoDevice (device);
                        m_rhinoDevices.Remove (device);
                    }

                    if (!device.IsComplete)
                    {
                        continue;
                    }

                    // Devices whose product ID is neither the stick nor the throttle fall to
                    // default, fill no panel and leave the button state unchanged.
                    switch (device.HidReport.Pid)
                    {
                        case StickPid:
                            {
                                // Example: with m_groupId empty, a complete stick in group A sets
                                // m_groupId to A, and a complete throttle later in the list with
                                // group B is then skipped.
                                if (m_groupId == Guid.Empty)
                                {
                                    m_groupId = device.GroupId;
                                }

                                if (m_groupId != device.GroupId)
                                {
                                    // continue moves on to the next device, so a device from
                                    // another group neither fills the panel nor enables the
                                    // button.
                                    continue;
                                }

                                if (w_stickSettings.Device == null)
                                {
                                    w_stickSettings.Device = device;
                                }
                                bEnableBrightnessButton = true;
                            }
                            break;

                        case ThrottlePid:
                            {
                                if (m_groupId == Guid.Empty)
                                {
                                    m_groupId = device.GroupId;
                                }

                                if (m_groupId != device.GroupId)
                                {
                                    continue;
                                }

                                if (w_throttleSettings.Device == null)
                                {
                                    w_throttleSettings.Device = device;
                                }
                                bEnableBrightnessButton = true;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }

                if (bEnableBrightnessButton)
                {
                  // enable the brightness control
                  w_LedProperties.IsEnabled = true;
                }
                else
                {
                  // disable the brightness control
                  w_LedProperties.IsEnabled = false;
                }
        }

        void Event_SettingsPage_Loaded( Object sender, RoutedEventArgs e )
        {
            ResetAnimations();
        }


        /// <summary>
        /// Offers a supported HID interface to each existing composite device, first as its control
        /// and then as its HID report, and the first device that accepts it keeps it. If none does,
        /// a new composite device takes it in both roles. Any exception while opening or assigning
        /// is swallowed, and UpdateSelectedDevices still runs afterwards.
        /// </summary>
        void Event_HidDevices_OnDeviceAdded (Object sender, DeviceChangeEventArgs e)
        {
            Boolean bAssigned = false;

            // If we don't support it, then move on
            if (!IsSupportedDevice (e.Device))
            {
                return;
            }

            try
            {
                HidDevice newDevice = new HidDevice (e.Device.LinkName);

                lock (m_rhinoDevices)
                {
                    foreach (X56RhinoDevice rhinoDevice in m_rhinoDevices)
                    {
                        // First try add the device as a control
                        if (rhinoDevice.AddControl (newDevice))
                        {
                            bAssigned = true;
                            break;
                        }

                        // If that doesn't work, then try just the HID report
                        if (rhinoDevice.AddHidReport (newDevice))
                        {
                            bAssigned = true;
                            break;
                        }
                    }

                    if (!bAssigned)
                    {
                        X56RhinoDevice newRhinoDevice = CreateRhinoDevice (newDevice.Vid, newDevice.Pid) as X56RhinoDevice;
                        newRhinoDevice.AddControl (newDevice);
                        newRhinoDevice.AddHidReport (newDevice);
                        m_rhinoDevices.Add (newRhinoDevice);
                    }
                    // update UI
                    w_LedPropertiesOverlay.w_LedProperties.CurrentColour = m_rhinoDevices[0].Colour;
                }
            }
            catch { };

            UpdateSelectedDevices();

        }

        /// <summary>
        /// Stops at the first composite device that recognises the interface as its control or its
        /// HID report; a device left empty by this is removed by the UpdateSelectedDevices call
        /// that follows.
        /// </summary>
        void Event_HidDevices_OnDeviceRemoved (Object sender, DeviceChangeEventArgs e)
        {
            lock (m_rhinoDevices)
            {
                foreach (X56RhinoDevice rhinoDevice in m_rhinoDevices)
                {
                    if (rhinoDevice.RemoveControl (e.Device))
                    {
                        break;
                    }

                    if (rhinoDevice.RemoveHidReport (e.Device))
                    {
                        break;
                    }
                }
            }

            UpdateSelectedDevices();
        }

        /// <summary>
        /// Same pattern as the HID handler but with a single role: the interface goes to the first
        /// device that accepts it as its bulk part, otherwise to a new composite device.
        /// </summary>
        void Event_BulkDevices_OnDeviceAdded (Object sender, DeviceChangeEventArgs e)
        {
            Boolean bAssigned = false;

            // If we don't support it, then move on
            if (!IsSupportedDevice (e.Device))
            {
                return;
            }

            try
            {
                DataBulkEndpointDevice newDevice = new DataBulkEndpointDevice (e.Device.LinkName);

                lock (m_rhinoDevices)
                {
                    // First try to add it to a device
                    foreach (X56RhinoDevice rhinoDevice in m_rhinoDevices)
                    {
                        if (rhinoDevice.AddBulk (newDevice))
                        {
                            bAssigned = true;
                            break;
                        }
                    }

                    // Failing that, create a new device and add it
                    if (!bAssigned)
                    {
                        X56RhinoDevice newRhinoDevice = CreateRhinoDevice (newDevice.Vid, newDevice.Pid) as X56RhinoDevice;
                        newRhinoDevice.AddBulk (newDevice);
                        m_rhinoDevices.Add (newRhinoDevice);
                    }
                }
            }
            catch { };

            UpdateSelectedDevices();
        }

        void Event_BulkDevices_OnDeviceRemoved (Object sender, DeviceChangeEventArgs e)
        {
            lock (m_rhinoDevices)
            {
                foreach (X56RhinoDevice rhinoDevice in m_rhinoDevices)
                {
                    if (rhinoDevice.RemoveBulk (e.Device))
                    {
                        break;
                    }
                }
            }
            // The selection update goes through MakeThreadSafe here, unlike the HID handlers,
            // which call UpdateSelectedDevices directly.
            m_threadHelper.MakeThreadSafe (new Threading.ThreadSafeDelegateNoArgs (UpdateSelectedDevices));
        }

        /// <summary>
        /// A group change can move a device into or out of the current group, so the panel
        /// selection is recomputed.
        /// </summary>
        void Event_RhinoDevice_GroupIdChanged (Object sender, EventArgs e)
        {
            m_threadHelper.MakeThreadSafe (new Threading.ThreadSafeDelegateNoArgs (UpdateSelectedDevices));
        }

        void Event_RhinoDevice_BrightnessChanged (Object sender, EventArgs e)
        {
            X56RhinoDevice device = sender as X56RhinoDevice;

            if (device == null)
            {
                return;
            }

            // Brightness changes from devices of other groups are not forwarded to the view.
            if (device.GroupId != m_groupId)
            {
                return;
            }

            m_threadHelper.MakeThreadSafe (new Threading.ThreadSafeDelegate (UpdateViewBrightness), new Object[] { device.Brightness });
        }

        void Event_RhinoDevice_ColourChanged (Object sender, EventArgs e)
        {
            X56RhinoDevice device = sender as X56RhinoDevice;

            if (device == null)
            {
                return;
            }

            if (device.GroupId != m_groupId)
            {
                return;
            }

            // Colour components are boxed in R, G, B order to match the indexes UpdateViewColour
            // reads.
            m_threadHelper.MakeThreadSafe (new Threading.ThreadSafeDelegate (UpdateViewColour), new Object[] { device.Colour.R, device.Colour.G, device.Colour.B });
        }

        void Event_LedBrightness_ValueChanged( Object sender, RoutedEventArgs e )
        {
        }

        /// <summary>
        /// Saves to EEPROM only if brightness was written since the last leave, and clears the flag
        /// in either case.
        /// </summary>
        void Event_LedBrightness_MouseLeave( Object sender, MouseEventArgs e )
        {
          if ( m_brightnessUpdated == true )
              {
                // update the value in the EEPROM
                SendSaveToAllDevices();
              }
          m_brightnessUpdated = false;
          foreach (X56RhinoDevice device in m_rhinoDevices)
          {
            if ( device.Control == null )
            {
              continue;
            }
            else if ( m_groupId != device.GroupId )
            {
              break;
            }

            return;
          }
        }

        /// <summary>
        /// Re-raises the selector's event with this page as sender and null event args.
        /// </summary>
        void Event_StickSelected( Object sender, RoutedEventArgs e )
        {
            if (StickSelected != null)
            {
                StickSelected (this, null);
            }
        }

        void Event_ThrottleSelected( Object sender, RoutedEventArgs e )
        {
            if (ThrottleSelected != null)
            {
                ThrottleSelected (this, null);
            }
        }
    }
}
