/*
 * Drives a remote 8-bit-input / 24-bit-output device through a USB link, using the clsFTDI and
 * accessMNET helpers. On load it opens the link, resets the center, waits for real-time mode,
 * starts cyclic transfer, then picks the first device whose info byte is 0x81 and reads its four
 * ports. Port 0 is shown as lamps; ports 1 to 3 are buttons whose clicks flip one bit and write
 * all ports back. A timer then reads the ports on each tick, reconciles them with the local copies
 * and repaints, and checks the device-error bit. Every hardware call stores its result in the
 * shared ftStatus, which FTDI_processing checks, stopping the timer and closing the form on
 * failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MNET_STK_IO_Sample
{
    public partial class Form1 : Form
    {
        // 初期値
        private Label[] Port0_Labels;
        /// <summary>
        /// In each control array, index i is the control for bit i, so index 0 is the rightmost
        /// control on the form; the arrays are only filled in Form1_Load, so the *_Set methods must
        /// not run before that.
        /// </summary>
        private Button[] Port1_Buttons;
        private Button[] Port2_Buttons;
        private Button[] Port3_Buttons;
        /// <summary>
        /// Both colour tables are indexed by port number; each *_Set method uses its own fixed
        /// index, so PORT 2 lights lime and PORT 3 blue.
        /// </summary>
        private Color[] bitons = new Color[4] {      // ビットオン色
            Color.Lime,     // PORT 0 is input Port
            Color.Red,      // PORT 1 is output Port
            Color.Lime,     // PORT 2 is output Port
            Color.Blue      // PORT 3 is output Port
        };
        private Color[] bitoffs = new Color[4] {     // ビットオフ色
            Color.DarkGreen,// PORT 0 is input Port
            Color.DarkRed,  // PORT 1 is output Port
            Color.DarkRed, // PORT 2 is output Port
            Color.DarkRed   // PORT 3 is output Port
        };
        /// <summary>
        /// Device_Search reads Devinf_D[n] as the info byte for device number n and Attr_D[n] as
        /// that device's attribute.
        /// </summary>
        private byte[] Devinf_D;
        private uint[] Attr_D;
        private uint Status;
        private uint IntStatus;
        /// <summary>
        /// dno is the device number Device_Search settles on; every later port read and write goes
        /// to this device.
        /// </summary>
        private byte dno;
        /// <summary>
        /// port0..port3 are the working values: port1..port3 are flipped by clicks and written out,
        /// then corrected from the read-back in Disp_Port_Data.
        /// </summary>
        private byte port0;
        private byte port1;
        private byte port2;
        private byte port3;
        /// <summary>
        /// port1s..port3s hold the last value painted for each output port, so Disp_Port_Data can
        /// tell a click that has taken effect from one already shown.
        /// </summary>
        private byte port1s;
        private byte port2s;
        private byte port3s;
        private byte[] portrd;
        /// <summary>
        /// Shared flag for the status-polling loops: 1 keeps a loop waiting and 0 ends it.
        /// </summary>
        private Int32 chkloop;
        /// <summary>
        /// Stays 0 until start-up succeeds; only at 1 does a timer tick read and repaint the ports.
        /// </summary>
        private Int32 CommFlag = 0;
        private clsFTDI hFTDI;
        private accessMNET hMNET;
        /// <summary>
        /// Every hardware call overwrites this one field, so FTDI_processing always judges the most
        /// recent step.
        /// </summary>
        private FTD2XX_NET.FTDI.FT_STATUS ftStatus = new FTD2XX_NET.FTDI.FT_STATUS();

        public Form1()
        {
            hFTDI  = new clsFTDI();
            hMNET  = new accessMNET();
            InitializeComponent();
            this.MaximizeBox = false;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Centres the form on the primary screen: for example a 1920-pixel-wide screen and a
            // 270-pixel-wide form give Left = (1920 - 270) / 2 = 825.
            this.Left = (Screen.PrimaryScreen.Bounds.Width - this.Width) / 2;
            this.Top = (Screen.PrimaryScreen.Bounds.Height - this.Height) / 2;
            StartPosition = FormStartPosition.Manual;

            // Arrays list bit 0 first, and bit 0's control sits at x = 214 under the "0" label, so
            // index and displayed bit number agree.
            Port0_Labels = new Label[8] { b_i00, b_i01, b_i02, b_i03, b_i04, b_i05, b_i06, b_i07 };
            Port1_Buttons = new Button[8] { b_o10, b_o11, b_o12, b_o13, b_o14, b_o15, b_o16, b_o17 };
            Port2_Buttons = new Button[8] { b_o20, b_o21, b_o22, b_o23, b_o24, b_o25, b_o26, b_o27 };
            Port3_Buttons = new Button[8] { b_o30, b_o31, b_o32, b_o33, b_o34, b_o35, b_o36, b_o37 };
            Devinf_D = new byte[64];
            Attr_D = new uint[64];
            portrd = new byte[4];

            // If the link does not open, the form is closed and the return skips every hardware
            // step below, since Close does not end this method.
            ftStatus = hFTDI.LSI_Open("GARVIRIO G9001A-EV Paralell access A"); // エミュレータＯＰＥＮ
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                System.Windows.Forms.MessageBox.Show(" G9001A not found" + Environment.NewLine
                                                        + " Connect Motionnet Stater Kit!", "Error");
                Close();
                return;
            }
            /* MNET_CENTER処理 */
            ftStatus = hMNET.MNETCenterComdWriteSoftwareReset();// ソフトウェアリセット処理
            // After the reset command, status is polled until bit 13 (value 8192) clears; the loop
            // has no time limit and leaves early only when a status read fails.
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                for (chkloop = 1; chkloop == 1; ) // ソフトウェアリセット処理待ち
                {
                    ftStatus = hMNET.MNETCenterReadSts(ref Status, ref IntStatus);
                    if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                    if ((Status & 8192) == 0) chkloop = 0;
                }
            }
            // Each stage runs only if ftStatus is still OK, so the first failure skips all later
            // stages and is reported once by the FTDI_processing call at the end.
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hMNET.MNETCenterComdWriteSystemComm();   // リアルタイムモードへ移行
                chkloop = 1;
                if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    for ( ; chkloop == 1; )// リアルタイムモード確認
                    {
                        ftStatus = hMNET.MNETCenterReadSts(ref Status, ref IntStatus);
                        if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                        // Bit 0 of the status word set means real-time mode has been reached.
                        if ((Status & 1) == 1) chkloop = 0;
                    }
                }
            }
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hMNET.MNETCenterComdWriteCyclicComm();   // 自動転送開始
            }
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)    // 処理成功
            {
                // Device_Search can call Close; once the form has been disposed, the IsDisposed
                // check stops the port setup below from touching it.
                Device_Search();    // デバイス情報・属性情報読込み
                if (IsDisposed) return;
                Port_Data_Read();   // 入出力データ読み込み
                // This write runs before port0..port3 are copied from portrd below, so it sends
                // their current field values, which are zero on first load.
                Port_Data_Out();    // 出力データ書込み
                port0 = portrd[0];
                InputPort0_Set(port0);
                port1 = portrd[1];
                // Copying the read value into port1s marks the display as in step, so the first
                // tick repaints nothing unless the read-back changes.
                port1s = port1;
                OutputPort1_Set(port1);
                port2 = portrd[2];
                port2s = port2;
                OutputPort2_Set(port2);
                port3 = portrd[3];
                port3s = port3;
                OutputPort3_Set(port3);
                // Setting CommFlag to 1 lets timer ticks read ports; the timer's Interval is left
                // at its default of 100 ms.
                CommFlag = 1;
                timer1.Start();
            }
            /* ============== */
            FTDI_processing();  // FTDI通信結果判定処理
        }

        /// <summary>
        /// Releases the USB link whenever the form closes, including the Close calls made on
        /// errors.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            /* クローズ処理 */
            hFTDI.LSI_Close();                      // エミュレータＣＬＯＳＥ
        }

        /// <summary>
        /// Shared failure check called after each hardware step: it stops the timer first so no
        /// further tick touches the link, then shows the message and closes the form.
        /// </summary>
        private void FTDI_processing()
        {
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)    // FTDI 失敗
            {
                timer1.Stop();
                System.Windows.Forms.MessageBox.Show(" FTDI Commucation Error" + Environment.NewLine
                                                    + " Check USB connector connection!", "Error");
                Close();
            }
        }

        private void Device_Search()
        {
            int i;
            Int32 cnt = 0;
            // Reads device info for every device number from 0 to 63, stopping at the first failed
            // read.
            for( i=0; i<64; i++ )                   // 自局含みデバイス最大数(64個)までデバイス情報を読み込む
            {
                dno = (byte)i;
                ftStatus = hMNET.MNETCenterReadInf(dno, ref Devinf_D);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
            }
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                for( i=0; i<64; i++ )
                {
                    dno = (byte)i;
                    // Only the first device with info byte 0x81 is used; any later matches are
                    // ignored because of the break below.
                    if( Devinf_D[dno] == 0x81)             // ８１(入出力８ビット接続端子デバイス)検査
                    {
                        // The attribute is fetched in three steps: request it, wait for status bit
                        // 0, then collect it; any failure breaks out and leaves cnt at 0.
                        ftStatus = hMNET.MNETCenterComdReadDevAttribute(dno);
                        if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                        chkloop = 1;
                        for ( ; chkloop == 1; )   // 自動転送リードデータ有効時間待ち
                        {
                            ftStatus = hMNET.MNETCenterReadSts(ref Status, ref IntStatus);
                            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                            if ((Status & 1) == 1) chkloop = 0;
                        }
                        if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                        ftStatus = hMNET.MNETCenterComdGetDevAttribute(dno, ref Attr_D);
                        if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                        // Shown as two decimal digits, two hex digits and eight hex digits: device
                        // 5 with info 0x81 and attribute 0x1234 shows "05", "81" and "00001234".
                        t_dno.Text   = string.Format("{0:D2}", dno);
                        t_dinf.Text  = string.Format("{0:X2}", Devinf_D[dno]);
                        t_dattr.Text = string.Format("{0:X8}", Attr_D[dno]);
                        cnt = 1;
                        break;
                    }
                }
                // The "not found" message appears only when every read succeeded and no 0x81
                // device exists; a failed read is left to FTDI_processing, so just one message
                // shows.
                if (cnt == 0 && ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)           // 見つからなかったらエラー
                {
                    timer1.Stop();
                    System.Windows.Forms.MessageBox.Show(" G9002A(IN8/OUT24) not found" + Environment.NewLine
                                                            + " Connect [ G9002A_G9103C-EV ]!", "Error");
                    Close();
                }
            }
            /* ============== */
            FTDI_processing();  // FTDI通信結果判定処理
        }

        /// <summary>
        /// Run on every tick, even when CommFlag is 0; bit 3 (value 8) of the status word set means
        /// a device error, and FTDI_processing then reports a failed status read.
        /// </summary>
        private void Device_Error_Check()
        {
            /* DEVICE状態値読込み処理 ２回目以降 */
            ftStatus = hMNET.MNETCenterReadSts(ref Status, ref IntStatus);
            if ((Status & (1 << 3)) != 0)      // システム状態値のデバイスエラー検知(ビット３)検査
            {
                timer1.Stop();
                System.Windows.Forms.MessageBox.Show(" G9002A(IN8/OUT24) not found" + Environment.NewLine
                                                        + " Connect [ G9002A_G9103C-EV ]!", "Error");
                Close();
            }
            /* ============== */
            FTDI_processing();  // FTDI通信結果判定処理
        }

        /// <summary>
        /// Each read returns two ports: group 0 fills portrd[0] and portrd[1], group 1 fills
        /// portrd[2] and portrd[3]; the second read runs only if the first succeeded.
        /// </summary>
        private void Port_Data_Read()
        {
            /* PORT DATA READ */
            ftStatus = hMNET.MNETCenterComdReadPortD(dno, 0, ref portrd[0], ref portrd[1]);
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
            ftStatus = hMNET.MNETCenterComdReadPortD(dno, 1, ref portrd[2], ref portrd[3]);

            }
            /* ============== */
            FTDI_processing();  // FTDI通信結果判定処理
        }

        /// <summary>
        /// Writes all four working values in two pairs, even when a click changed only one bit; the
        /// second write runs only if the first succeeded.
        /// </summary>
        private void Port_Data_Out()
        {
            /* PORT DATA OUT(WRITE) */
            ftStatus = hMNET.MNETCenterComdWritePortD(dno, 0, port0, port1);
            if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
            ftStatus = hMNET.MNETCenterComdWritePortD(dno, 1, port2, port3);
            }
            /* ============== */
            FTDI_processing();  // FTDI通信結果判定処理
        }
        // 出力ボタンの処理
        private void b_o10_Click(object sender, EventArgs e)
        {
            // XOR flips just this bit: port1 0x05 ^ 0x02 = 0x07. The button colour is not changed
            // here; a later tick repaints it once the read-back matches.
            port1 ^= 0x01;
            Port_Data_Out();
        }
        private void b_o11_Click(object sender, EventArgs e)
        {
            port1 ^= 0x02;
            Port_Data_Out();
        }
        private void b_o12_Click(object sender, EventArgs e)
        {
            port1 ^= 0x04;
            Port_Data_Out();
        }
        private void b_o13_Click(object sender, EventArgs e)
        {
            port1 ^= 0x08;
            Port_Data_Out();
        }
        private void b_o14_Click(object sender, EventArgs e)
        {
            port1 ^= 0x10;
            Port_Data_Out();
        }
        private void b_o15_Click(object sender, EventArgs e)
        {
            port1 ^= 0x20;
            Port_Data_Out();
        }
        private void b_o16_Click(object sender, EventArgs e)
        {
            port1 ^= 0x40;
            Port_Data_Out();
        }
        private void b_o17_Click(object sender, EventArgs e)
        {
            port1 ^= 0x80;
            Port_Data_Out();
        }
        private void b_o20_Click(object sender, EventArgs e)
        {
            port2 ^= 0x01;
            Port_Data_Out();
        }
        private void b_o21_Click(object sender, EventArgs e)
        {
            port2 ^= 0x02;
            Port_Data_Out();
        }
        private void b_o22_Click(object sender, EventArgs e)
        {
            port2 ^= 0x04;
            Port_Data_Out();
        }
        private void b_o23_Click(object sender, EventArgs e)
        {
            port2 ^= 0x08;
            Port_Data_Out();
        }
        private void b_o24_Click(object sender, EventArgs e)
        {
            port2 ^= 0x10;
            Port_Data_Out();
        }
        private void b_o25_Click(object sender, EventArgs e)
        {
            port2 ^= 0x20;
            Port_Data_Out();
        }
        private void b_o26_Click(object sender, EventArgs e)
        {
            port2 ^= 0x40;
            Port_Data_Out();
        }
        private void b_o27_Click(object sender, EventArgs e)
        {
            port2 ^= 0x80;
            Port_Data_Out();
        }
        private void b_o30_Click(object sender, EventArgs e)
        {
            port3 ^= 0x01;
            Port_Data_Out();
        }
        private void b_o31_Click(object sender, EventArgs e)
        {
            port3 ^= 0x02;
            Port_Data_Out();
        }
        private void b_o32_Click(object sender, EventArgs e)
        {
            port3 ^= 0x04;
            Port_Data_Out();
        }
        private void b_o33_Click(object sender, EventArgs e)
        {
            port3 ^= 0x08;
            Port_Data_Out();
        }
        private void b_o34_Click(object sender, EventArgs e)
        {
            port3 ^= 0x10;
            Port_Data_Out();
        }
        private void b_o35_Click(object sender, EventArgs e)
        {
            port3 ^= 0x20;
            Port_Data_Out();
        }
        private void b_o36_Click(object sender, EventArgs e)
        {
            port3 ^= 0x40;
            Port_Data_Out();
        }
        private void b_o37_Click(object sender, EventArgs e)
        {
            port3 ^= 0x80;
            Port_Data_Out();
        }

        // 入力PORT 0 の表示
        public void InputPort0_Set(Byte Data)
        {
            // bitmap walks 0x01, 0x02 ... 0x80, testing one bit per label: Data 0x05 lights labels
            // 0 and 2 and darkens the rest.
            Byte bitmap = 1;
            Int32 i;
            for( i=0; i<8; i++ )
            {
                if( (Data&bitmap) == bitmap )
                {
                    Port0_Labels[i].BackColor = bitons[0];
                }
                else
                {
                    Port0_Labels[i].BackColor = bitoffs[0];
                }
                bitmap <<= 1;
            }
        }

        // 出力PORT 1 の表示
        public void OutputPort1_Set(Byte Data)
        {
            Byte bitmap = 1;
            Int32 i;
            for( i=0; i<8; i++ )
            {
                if( (Data&bitmap) == bitmap )
                {
                    Port1_Buttons[i].BackColor = bitons[1];
                }
                else
                {
                    Port1_Buttons[i].BackColor = bitoffs[1];
                }
                bitmap <<= 1;
            }
        }
        // 出力PORT 2 の表示
        public void OutputPort2_Set(Byte Data)
        {
            Byte bitmap = 1;
            Int32 i;
            for( i=0; i<8; i++ )
            {
                if( (Data&bitmap) == bitmap )
                {
                    Port2_Buttons[i].BackColor = bitons[2];
                }
                else
                {
                    Port2_Buttons[i].BackColor = bitoffs[2];
                }
                bitmap <<= 1;
            }
        }
        // 出力PORT 3 の表示
        public void OutputPort3_Set(Byte Data)
        {
            Byte bitmap = 1;
            Int32 i;
            for( i=0; i<8; i++ )
            {
                if( (Data&bitmap) == bitmap )
                {
                    Port3_Buttons[i].BackColor = bitons[3];
                }
                else
                {
                    Port3_Buttons[i].BackColor = bitoffs[3];
                }
                bitmap <<= 1;
            }
            // Unlike the port 1 and port 2 methods, this one also stores Data in port3.
            port3 = Data;
        }

        /// <summary>
        /// Reconciles read-back with local state: port 0 is repainted only when it changes. For an
        /// output port, a matching read-back with port1s behind means a click took effect: port1
        /// 0x01, port1s 0x00, read 0x01 gives a repaint and port1s 0x01. A read-back that differs
        /// replaces the working value, so a click not yet reflected in the read (port1 0x01, read
        /// 0x00) is reverted to 0x00.
        /// </summary>
        public void Disp_Port_Data()
        {
            /* 入出力データの表示 */
            if (portrd[0] != port0)				// 入力0 データ変更検知
            {
                port0 = portrd[0];
                InputPort0_Set(port0);	// 表示更新
            }
            if (portrd[1] == port1)                             // 出力1 読込みデータ一致
            {
                if (port1s != port1)                            // 出力ポート変更でないか？
                {                                               // 出力ポート変更の確認
                    OutputPort1_Set(port1);   	 	// 表示更新
                    port1s = port1;	           	        // 出力ポート変更確定の記憶
                }
            }
            else                                                // 出力1 読込みデータ不一致
            {
                port1 = portrd[1];                              // 信頼データを使用(ラッチ出力情報)
                OutputPort1_Set(port1);             // 表示更新
                port1s = port1;	           	                // 出力ポート変更確定の記憶
            }
            if (portrd[2] == port2)                             // 出力2 読込みデータ一致
            {
                if (port2s != port2)                            // 出力ポート変更でないか？
                {                                               // 出力ポート変更の確認
                    OutputPort2_Set(port2);   	 	// 表示更新
                    port2s = port2;	           	        // 出力ポート変更確定の記憶
                }
            }
            else                                                // 出力2 読込みデータ不一致
            {
                port2 = portrd[2];                              // 信頼データを使用(ラッチ出力情報)
                OutputPort2_Set(port2);             // 表示更新
                port2s = port2;	           	                // 出力ポート変更確定の記憶
            }
            if (portrd[3] == port3)                             // 出力3 読込みデータ一致
            {
                if (port3s != port3)                            // 出力ポート変更でないか？
                {                                               // 出力ポート変更の確認
                    OutputPort3_Set(port3);   	 	// 表示更新
                    port3s = port3;	           	        // 出力ポート変更確定の記憶
                }
            }
            else                                                // 出力3 読込みデータ不一致
            {
                port3 = portrd[3];                              // 信頼データを使用(ラッチ出力情報)
                OutputPort3_Set(port3);             // 表示更新
                port3s = port3;	           	                // 出力ポート変更確定の記憶
            }
        }
        /// <summary>
        /// On each tick ports are read and shown only while CommFlag is 1, while the device-error
        /// check runs on every tick; a failed read closes the form through FTDI_processing before
        /// the display step.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            /* 入出力データの読込みと入力データの表示処理 */
            switch (CommFlag)
            {
                case 0:
                    /*====== 通信動作異常時 処理 ====*/
                    break;
                case 1:
                    Port_Data_Read();		// 入出力データ読み込み
                    Disp_Port_Data();		// 入出力データの表示
                    break;
            }
            /* デバイス状態値読込み メインタイマー処理 */
            Device_Error_Check();
        }
    }
}
