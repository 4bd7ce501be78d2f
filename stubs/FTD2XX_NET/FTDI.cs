// Stand-in for the USB bridge vendor's FTD2XX_NET wrapper and the device behind it: the bridge in
// MCU host bus mode, wired to a network center chip with one I/O unit on its line. It holds only
// the members the program calls and keeps the board in memory. The environment variable
// MNET_BOARD names the board file, read again on each Write, of one line
// "<unit> <input> <attribute>": the unit's device number (decimal, or - for no unit), the byte on
// its input port 0 (hex) and its 32-bit attribute (hex). No board file means no device.
using System;
using System.Collections.Generic;
using System.IO;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_DEVICE_NOT_FOUND,
            FT_OTHER_ERROR
        }

        /// <summary>The description this board's bridge answers to.</summary>
        private const string Description = "GARVIRIO G9001A-EV Paralell access A";

        private readonly byte[] memory = new byte[0x10000];   // registers; bank 0x01 is the port image, 4 ports a device
        private readonly byte[,] deviceInfo = new byte[256, 2];
        private readonly Queue<byte> replies = new Queue<byte>();
        private int status;
        private bool cyclic;
        private int unit;                                     // -1: no unit on the line
        private byte input;
        private uint attribute;
        private uint fetchedAttribute;
        private int attributeByte;

        public bool IsOpen { get; private set; }

        public FT_STATUS OpenByDescription(string description)
        {
            IsOpen = description == Description && ReadBoard();
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            Array.Clear(memory, 0, memory.Length);
            Array.Clear(deviceInfo, 0, deviceInfo.Length);
            replies.Clear();
            status = 0;
            cyclic = false;
            fetchedAttribute = 0;
            attributeByte = 0;
            if (unit >= 0) memory[0x78 + unit] = 0x81;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS ResetDevice()
        {
            replies.Clear();
            return State();
        }

        /// <summary>The board answers at once, so no timeout ever runs out.</summary>
        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            return State();
        }

        public FT_STATUS SetBitMode(byte mask, byte bitMode)
        {
            return State();
        }

        public FT_STATUS Close()
        {
            FT_STATUS ftStatus = State();
            IsOpen = false;
            return ftStatus;
        }

        /// <summary>
        /// Runs a frame of commands: 0x91 hi lo reads a register and queues two reply bytes, the
        /// value first; 0x93 hi lo data writes one; any other byte is a bridge setting.
        /// </summary>
        public FT_STATUS Write(byte[] buffer, int count, ref uint written)
        {
            FT_STATUS ftStatus = State();
            if (ftStatus != FT_STATUS.FT_OK) return ftStatus;
            ReadBoard();
            if (cyclic)
            {
                if (unit >= 0) memory[0x100 + unit * 4] = input;
                status = unit >= 0 ? status & ~0x08 : status | 0x08;
            }
            int i = 0;
            while (i < count)
            {
                if (buffer[i] == 0x91 && i + 2 < count)
                {
                    replies.Enqueue(ReadRegister(buffer[i + 1] * 256 + buffer[i + 2]));
                    replies.Enqueue(0);
                    i += 3;
                }
                else if (buffer[i] == 0x93 && i + 3 < count)
                {
                    WriteRegister(buffer[i + 1] * 256 + buffer[i + 2], buffer[i + 3]);
                    i += 4;
                }
                else i++;
            }
            written = (uint)count;
            return ftStatus;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint available)
        {
            available = (uint)replies.Count;
            return State();
        }

        public FT_STATUS Read(byte[] buffer, uint wanted, ref uint read)
        {
            FT_STATUS ftStatus = State();
            if (ftStatus != FT_STATUS.FT_OK) return ftStatus;
            read = 0;
            while (read < wanted && replies.Count > 0) buffer[read++] = replies.Dequeue();
            return ftStatus;
        }

        private FT_STATUS State()
        {
            if (!IsOpen) return FT_STATUS.FT_OTHER_ERROR;
            return File.Exists(BoardPath) ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        private static string BoardPath
        {
            get { return Environment.GetEnvironmentVariable("MNET_BOARD") ?? ""; }
        }

        private bool ReadBoard()
        {
            if (!File.Exists(BoardPath)) return false;
            string[] fields = File.ReadAllText(BoardPath).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            unit = fields[0] == "-" ? -1 : int.Parse(fields[0]);
            input = Convert.ToByte(fields[1], 16);
            attribute = Convert.ToUInt32(fields[2], 16);
            return true;
        }

        private byte ReadRegister(int address)
        {
            switch (address)
            {
                case 0x0000:
                    return (byte)status;
                case 0x0001:
                    byte high = (byte)(status >> 8);
                    status &= ~0x2000;                        // reset done once it has been seen
                    return high;
                case 0x0006:
                case 0x0007:
                    return (byte)(fetchedAttribute >> (8 * (attributeByte++ % 4)));
                default:
                    return memory[address];
            }
        }

        private void WriteRegister(int address, byte data)
        {
            if (address != 0x0001)
            {
                memory[address] = data;
                return;
            }
            int param = memory[0x0000];
            int port = 0x100 + param / 2 * 4 + param % 2 * 2;
            switch (data)
            {
                case 0x01:                                    // software reset
                    cyclic = false;
                    status = (status & ~0x01) | 0x2000;
                    break;
                case 0x10:                                    // real-time (system) mode
                    status |= 0x01;
                    break;
                case 0x30:
                    cyclic = true;
                    break;
                case 0x31:
                    cyclic = false;
                    break;
                case 0x13:                                    // fetch a device's attribute
                    fetchedAttribute = param == unit ? attribute : 0;
                    attributeByte = 0;
                    break;
                case 0x54:                                    // write a port pair; the unit's port 0 is its input
                    if (param / 2 != unit || param % 2 != 0) memory[port] = memory[0x0004];
                    memory[port + 1] = memory[0x0005];
                    break;
                case 0x64:                                    // read a port pair
                    memory[0x0004] = memory[port];
                    memory[0x0005] = memory[port + 1];
                    break;
                case 0x50:                                    // write a device-information pair
                    deviceInfo[param, 0] = memory[0x0004];
                    deviceInfo[param, 1] = memory[0x0005];
                    break;
                case 0x60:                                    // read a device-information pair
                    memory[0x0004] = deviceInfo[param, 0];
                    memory[0x0005] = deviceInfo[param, 1];
                    break;
            }
        }
    }
}
