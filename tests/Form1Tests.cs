/*
 * Runs Form1 and the MNET access classes against a board described by a temp file that MNET_BOARD
 * names. The tests check the startup readout, the input lamps and output buttons, the error boxes
 * shown when the bridge, unit or cable is missing, and register round trips. Each test writes the
 * board line before creating the form. Until then pumps messages so the form's own polling runs.
 * Tests run one at a time because they share the process-wide variable and the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FTD2XX_NET;
using MNET_STK_IO_Sample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs Form1 as Program does, on a board file that each test writes. Message boxes are closed by
/// a timer that keeps their texts, so no test can hang on one.
/// </summary>
public class Form1Tests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates the file empty; Start overwrites it, and NoBridgeShowsNotFound
    /// deletes it before the form opens.
    /// </summary>
    private readonly string board = Path.GetTempFileName();
    private readonly List<string> boxes = new List<string>();
    /// <summary>
    /// A Forms timer ticks only while messages are pumped, which a modal message box's own loop
    /// does, so boxes are closed even while the form is blocked showing one.
    /// </summary>
    private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
    /// <summary>
    /// Opens no form of its own, yet reads the port values the form's buttons wrote and fails once
    /// the form is closed, so it works on the same bridge as the form.
    /// </summary>
    private readonly accessMNET mnet = new accessMNET();
    private Form1 form;

    public Form1Tests()
    {
        Environment.SetEnvironmentVariable("MNET_BOARD", board);
        closer.Tick += (s, e) =>
        {
            // ToList copies the set first, because closing a box changes OpenForms while it is
            // being enumerated.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList())
            {
                // Assumes every open window other than Form1 is a box type with a private
                // msgbox_text field; its text is kept for the assertions.
                boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
        };
        closer.Start();
    }

    public void Dispose()
    {
        // Error paths dispose the form themselves, so it is closed only if still alive.
        if (form != null && !form.IsDisposed) form.Close();
        closer.Dispose();
        File.Delete(board);
    }

    private void Start(string line)
    {
        // The line must exist before construction, since the form reads the unit while starting
        // up.
        File.WriteAllText(board, line);
        form = new Form1();
        form.Show();
    }

    private Color Back(string name)
    {
        return form.Controls[name].BackColor;
    }

    /// <summary>Lets timer1 tick until the condition holds, three seconds at most.</summary>
    private bool Until(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < 3000)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        // Checks once more after the loop, so a condition that became true on the last pass still
        // counts.
        return condition();
    }

    [Fact]
    public void StartShowsTheFirstIoUnit()
    {
        // Unit 5 with input byte A5 and attribute 12345678; 81 is the information byte the board
        // reports for a present unit.
        Start("5 A5 12345678");
        Assert.Equal("05", form.Controls["t_dno"].Text);
        Assert.Equal("81", form.Controls["t_dinf"].Text);
        Assert.Equal("12345678", form.Controls["t_dattr"].Text);
        Assert.Empty(boxes);
    }

    [Fact]
    public void InputLampsFollowTheBoard()
    {
        Start("5 A5 12345678");
        // A5 is 1010 0101, so lamps for bits 0, 2, 5 and 7 are Lime and the rest DarkGreen.
        Assert.Equal(new[] { Color.Lime, Color.DarkGreen, Color.Lime, Color.DarkGreen, Color.DarkGreen, Color.Lime, Color.DarkGreen, Color.Lime },
                     Enumerable.Range(0, 8).Select(k => Back("b_i0" + k)));
        // 5A is 0101 1010; lamps change only after a poll, hence the wait.
        File.WriteAllText(board, "5 5A 12345678");
        Assert.True(Until(() => Back("b_i01") == Color.Lime && Back("b_i00") == Color.DarkGreen));
        Assert.Equal(Color.Lime, Back("b_i06"));
        Assert.Equal(Color.DarkGreen, Back("b_i07"));
    }

    [Fact]
    public void OutputButtonsToggleTheirBits()
    {
        Start("5 A5 12345678");
        byte p0 = 0, p1 = 0, p2 = 0, p3 = 0;
        ((Button)form.Controls["b_o10"]).PerformClick();
        ((Button)form.Controls["b_o25"]).PerformClick();
        ((Button)form.Controls["b_o37"]).PerformClick();
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterReadPortD(5, ref p0, ref p1, ref p2, ref p3));
        // Port 0 keeps the input A5; the clicks set bit 0 of port 1, bit 5 of port 2 and bit 7 of
        // port 3, giving 01, 20 and 80 at once, before any repaint.
        Assert.Equal(new byte[] { 0xA5, 0x01, 0x20, 0x80 }, new[] { p0, p1, p2, p3 });
        // Lit colors differ by port, Red for port 1, Lime for port 2 and Blue for port 3, and an
        // unlit output is DarkRed.
        Assert.True(Until(() => Back("b_o10") == Color.Red && Back("b_o25") == Color.Lime && Back("b_o37") == Color.Blue));
        Assert.Equal(Color.DarkRed, Back("b_o11"));

        ((Button)form.Controls["b_o25"]).PerformClick();
        mnet.MNETCenterReadPortD(5, ref p0, ref p1, ref p2, ref p3);
        // A second click on the same button clears the bit again.
        Assert.Equal(0, p2);
        Assert.True(Until(() => Back("b_o25") == Color.DarkRed));
    }

    [Fact]
    public void BoardPortsOverrideTheForm()
    {
        Start("5 A5 12345678");
        // Writes 01 and 02 to ports 2 and 3 behind the form's back.
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterComdWritePortD(5, 1, 0x01, 0x02));
        Assert.True(Until(() => Back("b_o20") == Color.Lime && Back("b_o31") == Color.Blue));
        Assert.Equal(Color.DarkRed, Back("b_o30"));
        ((Button)form.Controls["b_o30"]).PerformClick();
        byte p0 = 0, p1 = 0, p2 = 0, p3 = 0;
        mnet.MNETCenterReadPortD(5, ref p0, ref p1, ref p2, ref p3);
        // The click sets bit 0 on the board's 02, giving 03, so the toggle starts from the polled
        // value rather than a copy held by the form.
        Assert.Equal(0x03, p3);
    }

    [Fact]
    public void NoBridgeShowsNotFound()
    {
        // With no board file the bridge never opens, so the box appears during construction and
        // the form disposes itself.
        File.Delete(board);
        form = new Form1();
        form.Show();
        Assert.Contains("Stater Kit!", boxes[0]);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void NoUnitShowsNotFound()
    {
        Start("- A5 12345678");
        Assert.Contains("(IN8/OUT24) not found", boxes[0]);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void UnitTakenAwayShowsDeviceError()
    {
        Start("5 A5 12345678");
        // Removing the unit after startup is caught by the next poll.
        File.WriteAllText(board, "- A5 12345678");
        Assert.True(Until(() => boxes.Count > 0));
        Assert.Contains("(IN8/OUT24) not found", boxes[0]);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void CablePulledShowsCommunicationError()
    {
        Start("5 A5 12345678");
        File.Delete(board);
        Assert.True(Until(() => boxes.Count > 0));
        Assert.Contains("Commucation Error", boxes[0]);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void ReadWithNoReplyGivesUp()
    {
        Start("5 A5 12345678");
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterComdWriteCyclicComm());
        byte[] reply = new byte[1024];
        uint count = 0;
        FTDI.FT_STATUS status = FTDI.FT_STATUS.FT_OK;
        // A background thread with a bounded Join keeps a blocking read from hanging the test run;
        // cyclic commands queue no reply bytes.
        Thread read = new Thread(() => status = new clsFTDI().LSI_Read(ref reply, ref count)) { IsBackground = true };
        read.Start();
        Assert.True(read.Join(3000));
        Assert.NotEqual(FTDI.FT_STATUS.FT_OK, status);
    }

    [Fact]
    public void ClosingTheFormClosesTheBridge()
    {
        Start("5 A5 12345678");
        form.Close();
        uint sts = 0, intsts = 0;
        // Closing the form shuts the bridge the mnet instance also uses, so its status read fails.
        Assert.NotEqual(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterReadSts(ref sts, ref intsts));
    }

    [Fact]
    public void OperatingInfoIsWrittenAndRead()
    {
        Start("5 A5 12345678");
        byte[] inf = new byte[64];
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterWriteInf(9, 0x42));
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterReadInf(9, ref inf));
        Assert.Equal(0x42, inf[9]);
        byte[] all = new byte[64];
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterReadAllInf(ref all));
        // Device 5 carries 81 from the board and device 9 the written 42; all other bytes stay
        // zero.
        Assert.Equal(new byte[] { 0x81, 0x42 }, new[] { all[5], all[9] });
        Assert.Equal(2, all.Count(b => b != 0));
    }

    [Fact]
    public void PortImageIsWrittenAndRead()
    {
        Start("5 A5 12345678");
        byte p0 = 0, p1 = 0, p2 = 0, p3 = 0;
        // Device 7 has no unit, so all four ports read back what was written.
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterWritePortD(7, 1, 2, 3, 4));
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterReadPortD(7, ref p0, ref p1, ref p2, ref p3));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, new[] { p0, p1, p2, p3 });
    }

    [Fact]
    public void DeviceInfoPairsAreSharedByTwoDevices()
    {
        Start("5 A5 12345678");
        byte a = 0, b = 0;
        // Devices 4 and 5 share one information pair, so a write through 4 reads back through 5.
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterComdWriteDevInf(4, 0x11, 0x22));
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterComdReadDevInf(5, ref a, ref b));
        Assert.Equal(new byte[] { 0x11, 0x22 }, new[] { a, b });
    }

    [Fact]
    public void StoppedCyclicTransferHoldsTheInput()
    {
        Start("5 A5 12345678");
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterComdWriteStopCyclicComm());
        File.WriteAllText(board, "5 3C 12345678");
        byte p0 = 0, p1 = 0;
        // With cyclic transfer stopped, the new board input 3C never reaches the port image, so
        // port 0 still reads A5.
        Assert.Equal(FTDI.FT_STATUS.FT_OK, mnet.MNETCenterComdReadPortD(5, 0, ref p0, ref p1));
        Assert.Equal(0xA5, p0);
    }
}
