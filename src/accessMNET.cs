/*
 * Reads and writes registers on the device behind the FTDI link by packing command groups into one
 * byte array, sending them with a single LSI_Write and, for reads, pulling the reply into the same
 * array with LSI_Read. A read group is 0x91 followed by a high and a low address byte. A write
 * group is 0x93, the two address bytes and one data byte. The value for the k-th read group is
 * taken from reply byte 2k. Command methods write a parameter to 0x0000 (and sometimes data to
 * 0x0004/0x0005), then a code to 0x0001, and some read results back from 0x0004/0x0005 or
 * 0x0006/0x0007.
 */
using FTD2XX_NET;
using System;


namespace MNET_STK_IO_Sample
{
    public class accessMNET
    {
#region "ドメイン変数定義"
        /// <summary>
        /// Each accessMNET creates its own clsFTDI, but the handle inside it is static, so every
        /// instance talks to the same device. Nothing here opens that handle, so LSI_Open must
        /// already have succeeded on some clsFTDI.
        /// </summary>
        private clsFTDI hFTDI = new clsFTDI();                  //Class instantiation
        public byte[] PileUpBuffer = new byte[1024];            //Communication data
#endregion

#region "MNETⅡ-Ⅳセンター部・Ⅱ-ⅣI/Oユニット読出し"
        /// <summary>
        /// Reads registers 0x0000 to 0x0003 in one packet and merges them into two 16-bit values:
        /// sts = reg1 * 256 + reg0 and intsts = reg3 * 256 + reg2. For example, 0x34 at rxBuf[0]
        /// and 0x12 at rxBuf[2] give sts 0x1234.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterReadSts(ref UInt32 sts, ref UInt32 intsts)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            // The same array first holds the outgoing packet and is then overwritten from index 0
            // by the reply, so bytes past the reply keep their packet values.
            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x01;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x02;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x03;       //特殊REGアドレス（下位）

            // Four 3-byte read groups give send_len 12.
            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);
            }

            // These outputs are assigned even when the write or read did not succeed, so they hold
            // reply data only when FT_OK is returned.
            sts = (UInt32)(rxBuf[2] * 256 + rxBuf[0]);
            intsts = (UInt32)(rxBuf[6] * 256 + rxBuf[4]);

            return ftStatus;
        }

#endregion

#region "稼働情報読み出し"
        /// <summary>
        /// Reads one byte from register 0x0078 + devNo and stores it in inf[devNo]; for example,
        /// devNo 5 reads 0x007D. Only that element is written, so inf must already be longer than
        /// devNo.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterReadInf(Int16 devNo, ref byte[] inf)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;
            byte n = (byte)(devNo);

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = (byte)(0x78 + n);       //特殊REGアドレス（下位）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);
            }

            inf[n] = rxBuf[0];


            return ftStatus;
        }
#endregion

#region "稼働情報（全局）読み出し"
        /// <summary>
        /// Batches 64 reads, covering registers 0x0078 to 0x00B7, into one 192-byte packet, then
        /// copies every second reply byte into inf[0] to inf[63]. inf needs at least 64 elements,
        /// and the reply must reach 128 bytes for every slot to come from the device.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterReadAllInf(ref byte[] inf)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;
           
            for (int i = 0; i < 64; i++)
            {
                byte n = (byte)(i);

                rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
                rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
                rxBuf[send_len++] = (byte)(0x78 + n);       //特殊REGアドレス（下位）
            }

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);
            }


            for (int i = 0; i < 64; i++)
            {
                inf[i] = rxBuf[i * 2];  
            }
            return ftStatus;
        }
#endregion

#region "MNETⅡ-Ⅳ汎用デジタルI/O読出し"
        /// <summary>
        /// Reads four consecutive registers in the 0x01xx page, starting at devNo * 4, one byte per
        /// port; for example, devNo 2 reads 0x0108 to 0x010B. n is a byte, so only devNo 0 to 63
        /// keep devNo * 4 within range.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterReadPortD(Int16 devNo, ref byte portA, ref byte portB, ref byte portC, ref byte portD)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;
            byte n = (byte)(devNo*4);

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x01;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = n;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x01;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = (byte)(n+1);       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x01;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = (byte)(n+2);       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x01;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = (byte)(n+3);       //特殊REGアドレス（下位）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);
            }

            portA = rxBuf[0];
            portB = rxBuf[2];
            portC = rxBuf[4];
            portD = rxBuf[6];

            return ftStatus;
        }
#endregion
#region "MNETⅡ-Ⅳ汎用デジタルI/O者テスト内容情報読み出し"
        /// <summary>
        /// Writes 4 * (devNo / 2) to 0x0000 and code 0x60 to 0x0001, then in the same packet reads
        /// 0x0004 and 0x0005 into dataA and dataB. Integer division pairs devices: devNo 4 and
        /// devNo 5 both send 8.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdReadDevInf(Int16 devNo, ref byte dataA, ref byte dataB)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;
            byte n = (byte)(devNo/2);

            // The parameter in 0x0000 is written before the code in 0x0001, which is the order
            // every command packet in this class keeps.
            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;

            rxBuf[send_len++] = (byte)(n*4);       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x60;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x04;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x05;       //特殊REGアドレス（下位）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);
            }

            dataA = rxBuf[0];
            dataB = rxBuf[2];

            return ftStatus;
        }
#endregion

#region "MNETⅡ-Ⅳ汎用デジタルI/O数読み出し"
        /// <summary>
        /// Follows the same sequence as MNETCenterComdReadDevInf but with code 0x64. The parameter
        /// is devNo * 2, plus 1 for any non-zero lh; for example, devNo 3 gives 6 with lh 0 and 7
        /// otherwise.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdReadPortD(Int16 devNo, int lh, ref byte portA, ref byte portB)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;
            byte n = (byte)(devNo);

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            if (lh == 0)
            {
                rxBuf[send_len++] = (byte)(n*2);     //特殊REGアドレス（EW0~EW120）
            }
            else
            {
                rxBuf[send_len++] = (byte)(n*2+1);     //特殊REGアドレス（EW0~EW120）
            }
            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x64;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x04;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x05;       //特殊REGアドレス（下位）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);
            }

            portA = rxBuf[0];
            portB = rxBuf[2];

            return ftStatus;
        }
#endregion

#region "MNETⅡ-Ⅳモジュールの属性取得"
        /// <summary>
        /// Sends devNo to 0x0000 and code 0x13 to 0x0001, and reads nothing back.
        /// MNETCenterComdGetDevAttribute is the method that reads registers 0x0006 and 0x0007.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdReadDevAttribute(Int16 devNo)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            byte n = (byte)(devNo);

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = n;     //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x13;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);

            return ftStatus;
        }

        /// <summary>
        /// Sends no parameter, so it reads whatever 0x0006 and 0x0007 currently hold; devNo only
        /// selects the slot in Attrdata, which must be longer than devNo. Unlike the other readers,
        /// it returns on a failed write or read before touching Attrdata.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdGetDevAttribute(Int16 devNo, ref UInt32[] Attrdata)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            UInt32 recieve_len = 0;
            byte n = (byte)(devNo);

            // The pair 0x0006 and 0x0007 is read twice, giving four reply values at rxBuf[0], [2],
            // [4] and [6].
            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x06;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x07;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x06;       //特殊REGアドレス（下位）

            rxBuf[send_len++] = 0x91;       //MNETⅡ側特殊REG リード
            rxBuf[send_len++] = 0x00;       //特殊REGアドレス（上位）
            rxBuf[send_len++] = 0x07;       //特殊REGアドレス（下位）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = hFTDI.LSI_Read(ref rxBuf, ref recieve_len);

            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                return ftStatus;
            }

            // Packs the four values low byte first: the first 0x0006 read becomes bits 0-7, the
            // first 0x0007 read bits 8-15, the second 0x0006 read bits 16-23 and the second 0x0007
            // read bits 24-31. For example, replies 0x11, 0x22, 0x33 and 0x44 give 0x44332211.
            Attrdata[n] = (UInt32)(rxBuf[6] * 16777216 + rxBuf[4] * 65536 + rxBuf[2] * 256 + rxBuf[0]);

            return ftStatus;
        }
#endregion

#region "稼働情報（全局）書き込み"
        /// <summary>
        /// Writes data to register 0x0078 + devNo, the same address MNETCenterReadInf reads for
        /// that devNo. The single write group gives send_len 4, and no reply is read.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterWriteInf(Int16 devNo, byte data)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;


            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = (byte)(0x78 + devNo);

            rxBuf[send_len++] = data;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            return ftStatus;
        }
#endregion

#region "MNETⅡ-Ⅳモジュールの自局P相指令出力"
        /// <summary>
        /// Writes port0 to port3 to the four registers MNETCenterReadPortD reads for the same
        /// devNo, starting at 0x0100 + devNo * 4; for example, devNo 1 writes 0x0104 to 0x0107.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterWritePortD(Int16 devNo, byte port0, byte port1, byte port2, byte port3)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            byte n = (byte)(devNo*4);


            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x01;
            rxBuf[send_len++] = n;

            rxBuf[send_len++] = port0;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x01;
            rxBuf[send_len++] = (byte)(n+1);

            rxBuf[send_len++] = port1;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x01;
            rxBuf[send_len++] = (byte)(n+2);

            rxBuf[send_len++] = port2;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x01;
            rxBuf[send_len++] = (byte)(n+3);

            rxBuf[send_len++] = port3;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            return ftStatus;
        }
#endregion

#region "MNETⅡ-Ⅳ者テスト内容情報書き込み"
        /// <summary>
        /// Loads dataA and dataB into 0x0004 and 0x0005 before the 0x0000/0x0001 pair is written.
        /// This is the reverse of MNETCenterComdReadDevInf, which reads those registers after its
        /// code.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdWriteDevInf(Int16 devNo, byte dataA, byte dataB)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            // devNo / 2 * 2 rounds down to an even number, and the later n * 2 makes the parameter
            // 4 * (devNo / 2), matching MNETCenterComdReadDevInf. For example, devNo 5 gives n 4
            // and parameter 8.
            byte n = (byte)(devNo / 2*2);

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x04;

            rxBuf[send_len++] = dataA;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x05;

            rxBuf[send_len++] = dataB;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = (byte)(n * 2);     //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x50;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            return ftStatus;
        }
#endregion

#region "MNETⅡ-Ⅳモジュール汎用デジタルI/O者テスト内容情報書き込み"
        /// <summary>
        /// This is the write counterpart of MNETCenterComdReadPortD: portA and portB go to 0x0004
        /// and 0x0005, followed by the same lh-dependent parameter and code 0x54.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdWritePortD(Int16 devNo, int lh, byte portA, byte portB)
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;
            byte n = (byte)(devNo);

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x04;

            rxBuf[send_len++] = portA;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x05;

            rxBuf[send_len++] = portB;       //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            if(lh==0)
                rxBuf[send_len++] = (byte)(n * 2);     //特殊REGアドレス（EW0~EW120）
            else
                rxBuf[send_len++] = (byte)(n * 2+1);     //特殊REGアドレス（EW0~EW120）

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x54;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);
            return ftStatus;
        }
#endregion



#region "マスタ装置ソフトウェアリセット指令"
        /// <summary>
        /// This method and the next three each write 0 to 0x0000 and differ only in the code sent
        /// to 0x0001: 0x01 here, then 0x10, 0x30 and 0x31.
        /// </summary>
        public FTDI.FT_STATUS MNETCenterComdWriteSoftwareReset()
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x01;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);

            return ftStatus;
        }
#endregion

#region "システムモード指令"
        public FTDI.FT_STATUS MNETCenterComdWriteSystemComm()
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x10;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);

            return ftStatus;
        }
#endregion

#region "周期通信開始指令"
        public FTDI.FT_STATUS MNETCenterComdWriteCyclicComm()
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x30;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);

            return ftStatus;
        }
#endregion

#region "周期通信停止指令"
        public FTDI.FT_STATUS MNETCenterComdWriteStopCyclicComm()
        {
            FTDI.FT_STATUS ftStatus = new FTDI.FT_STATUS();

            byte[] rxBuf = new byte[1024];
            int send_len = 0;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x00;

            rxBuf[send_len++] = 0x93;       //PLC側システムメモリ書き込み
            rxBuf[send_len++] = 0x00;
            rxBuf[send_len++] = 0x01;

            rxBuf[send_len++] = 0x31;       //特殊REGアドレス（EW0~EW120）

            ftStatus = hFTDI.LSI_Write(rxBuf, send_len);

            return ftStatus;
        }
#endregion

    }
}
