/*
 * Creates a hidden, minimized tool window whose only job is to receive WM_DEVICECHANGE broadcasts
 * and turn volume arrivals and removals into drive events. Subscribers register through AddHandler
 * and RemoveHandler on a private event. WndProc reads the notification structure behind lParam,
 * keeps only volumes whose flags equal Media, and passes the volume to OnMessageReceived, which
 * raises one DriveChangeEventArgs per drive letter. Handlers run inside WndProc, on the thread
 * that dispatches this window's messages, and every message still reaches the default window
 * procedure afterwards.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace About
{
    /// <summary>
    /// A utility class for creating a simple hidden window
    /// useful for receiving device change messages from Windows.
    /// </summary>
    class DeviceChangeWindow : NativeWindow
    {
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        /// <summary>
        /// 0x80000000 does not fit in an int, so unchecked reinterprets the bit pattern as the
        /// negative int that CreateParams.Style holds.
        /// </summary>
        private const int WS_MINIMIZE = unchecked((int)0x80000000);

        private const int WM_DEVICECHANGE = 0x0219;

        private const int DBT_APPYBEGIN = 0x0000;
        private const int DBT_APPYEND = 0x0001;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_QUERYCHANGECONFIG = 0x0017;
        private const int DBT_CONFIGCHANGED = 0x0018;
        private const int DBT_CONFIGCHANGECANCELED = 0x0019;
        private const int DBT_MONITORCHANGE = 0x001B;
        private const int DBT_SHELLLOGGEDON = 0x0020;
        private const int DBT_CONFIGMGAPI32 = 0x0022;
        private const int DBT_VXDINITCOMPLETE = 0x0023;
        private const int DBT_VOLLOCKQUERYLOCK = 0x8041;
        private const int DBT_VOLLOCKLOCKTAKEN = 0x8042;
        private const int DBT_VOLLOCKLOCKFAILED = 0x8043;
        private const int DBT_VOLLOCKQUERYUNLOCK = 0x8044;
        private const int DBT_VOLLOCKLOCKRELEASED = 0x8045;
        private const int DBT_VOLLOCKUNLOCKFAILED = 0x8046;
        /// <summary>
        /// WndProc's switch acts only on DBT_DEVICEARRIVAL and DBT_DEVICEREMOVECOMPLETE; a wParam
        /// matching any other code listed here raises no event.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICECONTROLVOLUMEUP = 0x8001;
        private const int DBT_DEVICECONTROLVOLUMEDOWN = 0x8002;
        private const int DBT_DEVICEREMOVEPENDING = 0x8003;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVICETYPESPECIFIC = 0x8005;
        private event DriveChangeHandler m_MessageReceived;

        /// <summary>
        /// Publicly available constructor
        /// </summary>
        public DeviceChangeWindow()
        {
            CreateParams baseParams = new CreateParams();

            // Tool windows don't show up in the taskbar, and don't appear
            // in the alt+tab window list.
            baseParams.ExStyle = WS_EX_TOOLWINDOW;

            // WS_MINIMIZE being applied to a child window prevents it ever
            // being drawn.
            baseParams.Style = WS_MINIMIZE;

            // No special Windows class - we'll use the one that comes with NativeWindow.

            CreateHandle(baseParams);
        }

        /// <summary>
        /// Ordinary delegate combination: adding the same handler twice makes it run twice per
        /// drive, and removing one that was never added changes nothing.
        /// </summary>
        public void AddHandler(DriveChangeHandler value)
        {
            m_MessageReceived += value;
        }

        public void RemoveHandler(DriveChangeHandler value)
        {
            m_MessageReceived -= value;
        }

        private void OnMessageReceived(DriveChangeEventArgs e)
        {
            if (m_MessageReceived != null)
            {
                m_MessageReceived(this, e);
            }
        }

        /// <summary>
        /// Splits one volume notification into separate events, one per char that GetLetters
        /// returns, all with the same kind; each set bit n of the unit mask contributes letter 'A'
        /// + n, so bit 2 gives 'C'. Letters are computed only when at least one handler is
        /// subscribed.
        /// </summary>
        private void OnMessageReceived(DeviceBroadcastVolume info, DriveChangeKind state)
        {
            if (m_MessageReceived != null)
            {
                char[] letters = info.GetLetters();

                for (int i = 0; i < letters.Length; ++i)
                {
                    m_MessageReceived(this, new DriveChangeEventArgs(letters[i], state));
                }
            }
        }

        protected override void WndProc(ref Message m)
        {

            int message = m.Msg;

            if (message == WM_DEVICECHANGE)
            {
                switch (m.WParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        {
                            // Only the common header is read first, because the structure behind
                            // lParam depends on the device type; the same pointer is read again
                            // with the volume layout only once the type is confirmed as Volume.
                            var header = (DeviceBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastHeader));
                            if (header.DeviceType == DeviceType.Volume)
                            {
                                var info = (DeviceBroadcastVolume)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastVolume));
                                // Only volumes flagged as media alone are forwarded. Others pass
                                // through without an event.
                                if (info.Flags == VolumeFlags.Media)
                                {
                                    OnMessageReceived(info, DriveChangeKind.Arrival);
                                }
                            }
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        {
                            var header = (DeviceBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastHeader));
                            if (header.DeviceType == DeviceType.Volume)
                            {
                                var info = (DeviceBroadcastVolume)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastVolume));
                                // Same exact test as for arrival: any Flags value other than Media
                                // alone gives no removal event.
                                if (info.Flags == VolumeFlags.Media)
                                {
                                    OnMessageReceived(info, DriveChangeKind.Removal);
                                }
                            }
                        }
                        break;
                }
            }
            // Runs for every message, including the device changes handled above, so default
            // processing and the message result still apply after the handlers have run.
            base.WndProc(ref m);
        }
    }
}
