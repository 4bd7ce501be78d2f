/*
 * Wraps one FTD2XX_NET device handle held in a static field, so every clsFTDI instance shares the
 * same device. LSI_Open must succeed first: it opens by description, resets the device, sets 1000
 * ms timeouts, applies bit mode 0x08 with mask 0 and sends the single byte 0x8B. LSI_Write treats
 * a short write as failure, LSI_Read polls until the reply stops growing and then drains it, and
 * LSI_Close releases the handle. Results come back as FT_STATUS, and most failures are also logged
 * to Debug output.
 */
using System;

using FTD2XX_NET;
using System.Threading;
using System.Diagnostics;

namespace MNET_STK_IO_Sample
{
    class clsFTDI
    {
#region "部品定義"
        public static FTDI ftHandle = new FTDI();
#endregion

#region "FTDIデバイスオープン"
        public FTDI.FT_STATUS LSI_Open(string description)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            ftStatus = ftHandle.OpenByDescription(description);
            // Success is judged by IsOpen rather than by ftStatus; on this path nothing was
            // opened, so nothing is closed.
            if (!ftHandle.IsOpen)
            {
                Debug.WriteLine("Error: FTDI.OpenByDescription! [ " + ftStatus.ToString() + " ]");
                return ftStatus;
            }

            // The reset, timeout and bit-mode steps each close the handle on failure and return
            // that step's status, not Close's.
            ftStatus = ftHandle.ResetDevice();
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                Debug.WriteLine("Error: FTDI.ResetDevice! [ " + ftStatus.ToString() + " ]");
                ftHandle.Close();
                return ftStatus;
            }

            UInt32 in_Timeout = 1000;
            UInt32 out_Timeout = 1000;
            ftStatus = ftHandle.SetTimeouts(in_Timeout, out_Timeout);
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                Debug.WriteLine("Error: FTDI.SetTimeouts! [ " + ftStatus.ToString() + " ]");
                ftHandle.Close();
                return ftStatus;
            }

            byte InputOutputMask = 0x00;
            byte BitMode = 0x08;
            ftStatus = ftHandle.SetBitMode(InputOutputMask, BitMode);
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                Debug.WriteLine("Error: FTDI.SetBitMode! [ " + ftStatus.ToString() + " ]");
                ftHandle.Close();
                return ftStatus;
            }

            byte[] outputBuffer = { 139 };     //  0x8B
            int outputNumByte = 1;
            UInt32 numBytesWritten = 0;

            // A failure here returns without closing, so the handle stays open.
            ftStatus = ftHandle.Write(outputBuffer, outputNumByte, ref numBytesWritten);
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                Debug.WriteLine("Error: FTDI.Write! [ " + ftStatus.ToString() + " ]");
                return ftStatus;
            }

            return ftStatus;

        }
#endregion

#region "FTDIデバイスクローズ"
        public FTDI.FT_STATUS LSI_Close()
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            ftStatus = ftHandle.Close();

            // Close's status is returned either way; the debug line appears only when the handle
            // still reports open.
            if (ftHandle.IsOpen)
            {
                Debug.WriteLine("Error: FTDI.Close! [" + ftStatus.ToString() + "]");
                return ftStatus;
            }

            return ftStatus;
        }
#endregion

#region "データ送信処理"
        public FTDI.FT_STATUS LSI_Write(byte[] dataBuffer, int numBytesToWrite)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();
            UInt32 numBytesWritten = 0;

            ftStatus = ftHandle.Write(dataBuffer, numBytesToWrite, ref numBytesWritten);
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                Debug.WriteLine("Error: FTDI.Write! [ " + ftStatus.ToString() + " ]");
                return ftStatus;
            }

            // An FT_OK write that sent fewer bytes than asked, for example 8 of 12, is still
            // reported as FT_OTHER_ERROR.
            if (numBytesToWrite != numBytesWritten)
            {
                Debug.WriteLine("Error: FTDI.Write! [ numBytesToWrite: " + numBytesToWrite.ToString() + " /= numBytesWritten: " + numBytesWritten.ToString() + " ]");
                return FTDI.FT_STATUS.FT_OTHER_ERROR;
            }

            return ftStatus;
        }
#endregion

#region "データ受信処理"
        /// <summary>
        /// Waits until the reply size stops changing across 10 ms polls and is non-zero, then
        /// drains it; with no reply for 100 polls (the 1000 ms read timeout) it gives up with
        /// FT_OTHER_ERROR.
        /// </summary>
        public FTDI.FT_STATUS LSI_Read(ref byte[] dataBuffer, ref UInt32 numBytesRead)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            UInt32 rxBuff = 0;
            UInt32 rxBuff_prev = 0;
            Int32 noReply = 0;
            do
            {
                Thread.Sleep(10);
                rxBuff_prev = rxBuff;
                ftStatus = ftHandle.GetRxBytesAvailable(ref rxBuff);
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    Debug.WriteLine("Error: FTDI.GetRxBytesAvailable! [" + ftStatus.ToString() + "]");
                    return ftStatus;
                }
                // noReply counts only polls that see zero bytes and is never reset within the
                // call. For example, available counts 0, 12, 24, 24 end the loop after the fourth
                // poll with 24 bytes.
                if ((rxBuff == 0) && (++noReply >= 100))
                {
                    Debug.WriteLine("Error: FTDI.GetRxBytesAvailable! [ no reply ]");
                    return FTDI.FT_STATUS.FT_OTHER_ERROR;
                }
            } while ((rxBuff_prev != rxBuff) || (rxBuff == 0));

            UInt32 numBytesTotal = 0;
            // The total of all passes must fit in dataBuffer, or Array.Copy throws.
            byte[] readBuffer = new byte[dataBuffer.Length];
            do
            {
                // Each pass asks for exactly the count last reported available.
                Thread.Sleep(0);
                rxBuff_prev = rxBuff;
                // Each pass is appended after the bytes already read, and numBytesRead ends as
                // the total.
                ftStatus = ftHandle.Read(readBuffer, rxBuff_prev, ref numBytesRead);
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    Debug.WriteLine("Error: FTDI.Read! [" + ftStatus.ToString() + "]");
                    return ftStatus;
                }
                Array.Copy(readBuffer, 0, dataBuffer, numBytesTotal, numBytesRead);
                numBytesTotal += numBytesRead;
                ftStatus = ftHandle.GetRxBytesAvailable(ref rxBuff);
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    Debug.WriteLine("Error: FTDI.GetRxBytesAvailable! [" + ftStatus.ToString() + "]");
                    return ftStatus;
                }
            } while (rxBuff != 0);
            numBytesRead = numBytesTotal;


            return ftStatus;
        }
#endregion

    }
}
