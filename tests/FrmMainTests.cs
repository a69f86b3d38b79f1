using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GalriTec.Evermark.UnitMaster;
using NorthernApex.Evermark.Core;
using Xunit;

namespace UnitMaster.Tests
{
    public class FrmMainTests : Window
    {
        public FrmMainTests() => Open();

        [Fact]
        public void StartCreatesTheNextRunAndAdvancesTheCounter()
        {
            Assert.Empty(Start());

            var run = Assert.Single(Server().ProductionRuns);
            Assert.Equal(("AGIS1", "M01", "RESAW1", "OPEN", "BF"),
                (run.ProdRun, run.MachineID, run.MachineCenter, run.Status, run.MaterialUM));
            Assert.Equal(1, Settings.Read().CurrentProductionRun);
            Assert.Equal("Run: AGIS1", Form.lblProductionRun.Text);
            Assert.False(Form.btnStartProductionRun.Enabled);
            Assert.True(Form.btnEndProductionRun.Enabled && Form.txtInboundTicket.Enabled && Form.tgInbound.Enabled);
        }

        [Fact]
        public void StartAfterARestartResumesTheOpenRun()
        {
            Start();
            Open();

            Assert.Empty(Start());
            Assert.Single(Server().ProductionRuns);
            Assert.Equal(1, Settings.Read().CurrentProductionRun);
            Assert.Equal("Run: AGIS1", Form.lblProductionRun.Text);
        }

        [Fact]
        public void StartStopsWhenTheMachineCenterIsNotOnTheServer()
        {
            App.Configuration.MachineCenter = "EDGER9";

            Assert.Equal(new[] { "Warning" }, Start());
            Assert.Empty(Server().ProductionRuns);
            Assert.True(Form.btnStartProductionRun.Enabled);
        }

        [Fact]
        public void StartKeepsTheCounterWhenTheServerRefusesTheRun()
        {
            Start();
            Click(Form.btnEndProductionRun);
            App.Configuration.CurrentProductionRun = 0;

            Assert.Equal(new[] { "Error" }, Start());
            Assert.Equal(0, App.Configuration.CurrentProductionRun);
            Assert.True(Form.btnStartProductionRun.Enabled);
        }

        [Fact]
        public void StartReportsAServerWithoutMachineCenters()
        {
            File.WriteAllText(ServerFile, "<ServerTables />");
            Open();

            Assert.Equal(new[] { "Error" }, Start());
            Assert.True(Form.btnStartProductionRun.Enabled);
        }

        [Fact]
        public void ScanAddsAKnownTicketOnceToTheInboundList()
        {
            Start();

            Assert.Empty(Scan("1001"));
            Assert.Empty(Scan("1001"));
            Assert.Equal("1001 OAK-4/4-RGH", Tiles(Form.tgInbound)[0]);
            Assert.Equal("1001", Settings.Read().InboundList);
        }

        [Fact]
        public void ScanRefusesAnUnknownTicket()
        {
            Start();

            Assert.Equal(new[] { "Warning" }, Scan("999"));
            Assert.Empty(Form.tgInbound.Items);
            Assert.Equal("", Settings.Read().InboundList);
        }

        [Fact]
        public void StartAfterARestartRestoresTheInboundUnits()
        {
            App.Configuration.InboundList = "1001,,1002,";
            App.Configuration.Write();
            Open();

            Assert.Empty(Start());
            Assert.Equal(new[] { "1001 OAK-4/4-RGH", "1002 MAPLE-LOG" }, Tiles(Form.tgInbound));
        }

        [Fact]
        public void ClickOnTheInboundGroupQueuesTheNextLabelNumber()
        {
            Start();
            Scan("1001");

            Assert.Equal(new[] { "New outbound label 1042, run AGIS1" },
                Click(Form.tgInbound, Edit("ItemCode", "OAK-4/4-S2S")));
            Assert.Equal(new[] { "New outbound label 1043, run AGIS1" }, Click(Form.tgInbound));

            var label = Assert.Single(Form.PrintQueue);
            Assert.Equal(("1042", "RESAW1", DateTime.Today.ToShortDateString()),
                (label.LabelNum, label.WorkCenter, label.DateField));
            Assert.Equal(new[] { "1042 OAK-4/4-S2S" }, Tiles(Form.tgOutbound));
        }

        [Fact]
        public void ClickOnTheInboundGroupNeedsAnInboundUnit()
        {
            Start();

            Assert.Equal(new[] { "Warning" }, Click(Form.tgInbound));
            Assert.Empty(Form.PrintQueue);
        }

        [Fact]
        public void AnEmptyTicketLogNumbersTheFirstLabelOne()
        {
            File.WriteAllText(ServerFile,
                Regex.Replace(File.ReadAllText(ServerFile), "<TicketLog>.*</TicketLog>", "", RegexOptions.Singleline));
            Open();
            Start();
            Form.tgInbound.Items.Add(FrmMain.CreateTile("1001", "OAK"));

            Assert.Equal(new[] { "New outbound label 1, run AGIS1" }, Click(Form.tgInbound, Ok));
        }

        private DevExpress.XtraEditors.TileItem QueueLabel()
        {
            Start();
            Scan("1001");
            Click(Form.tgInbound, Edit("ItemCode", "OAK-LOG"));
            return Form.tgOutbound.Items[0];
        }

        [Fact]
        public void CommitStoresThePrintsAndMarksTheQueuedLabel()
        {
            var tile = QueueLabel();
            Scan("1002");

            Assert.Equal(new[] { "Ticket 1042" }, Click(tile, Edit("CountedBy", "R. Stone")));
            var server = Server();
            Assert.Equal(new[] { (1001L, 1042L), (1042L, 1042L), (1002L, 1042L) },
                server.Units.Select(u => (u.InboundUnit, u.OutboundUnit)));
            Assert.Equal("R. Stone", server.TicketLog.Single(t => t.LabelNum == "1042").CountedBy);
            Assert.Contains("COUNTED BY R. Stone", Printed);
            Assert.Equal(Color.DarkGreen, tile.AppearanceItem.Normal.BackColor);

            Click(tile, Ok);
            Assert.Single(Printed.Split(new[] { "T#: 1042" }, StringSplitOptions.None).Skip(1));
        }

        [Fact]
        public void CancelStoresAndPrintsNothing()
        {
            var tile = QueueLabel();

            Click(tile, Edit("CountedBy", "R. Stone", DialogResult.Cancel));
            Assert.Empty(Server().Units);
            Assert.Equal("", Printed);
            Assert.Equal("", Form.PrintQueue[0].CountedBy);
        }

        [Fact]
        public void ClickOnAnInboundTileReprintsItsTicket()
        {
            Start();
            Scan("1002");

            Assert.Equal(new[] { "Reprint ticket 1002" }, Click(Form.tgInbound.Items[0], Ok));
            Assert.Contains("_|_|_|_|", Printed);
            Assert.Equal(3, Server().TicketLog.Count);
        }

        [Fact]
        public void ClickOnAnOutboundTileThatIsNotQueuedReprintsOrRefuses()
        {
            Start();
            Form.tgOutbound.Items.Add(FrmMain.CreateTile("1041", "ASH"));
            Form.tgOutbound.Items.Add(FrmMain.CreateTile("1999", "ASH"));

            Assert.Equal(new[] { "Reprint ticket 1041" }, Click(Form.tgOutbound.Items[0], Ok));
            Assert.Contains("T#: 1041", Printed);
            Assert.Equal(new[] { "Warning" }, Click(Form.tgOutbound.Items[1]));
            Assert.DoesNotContain("1999", Printed);
        }

        [Fact]
        public void BuildEvermarkLabelFillsTheTemplate()
        {
            var label = new EvermarkLabel
            {
                LabelNum = "7", ItemCode = "2x4^A~B", ProductSize = "4/4", LF = "10", BF = "20", PC = "30",
                Lengths = "8", Vendor = "V", WorkCenter = "RESAW1", CountedBy = "Ann", DateField = "2026-12-14"
            };

            var text = Form.BuildEvermarkLabel(label);
            Assert.Contains("T#: 7^FS", text);
            Assert.Contains("ITEM: 2x4.A.B^FS", text);
            Assert.Contains("VENDOR:V^FS", text);
            Assert.Contains("COUNTED BY Ann^FS", text);
            Assert.Contains("DATE: 2026-12-14^FS", text);
        }

        [Fact]
        public void BuildEvermarkLabelAddsTheLogBannerAndTheTypeBody()
        {
            var scrap = Form.BuildEvermarkLabel(new EvermarkLabel { ItemCode = "Oak LOG", Type = "Scrap" });

            Assert.StartsWith("\r\n     _|_|      _|_|_|", scrap);
            Assert.DoesNotContain("^FO", scrap);
            Assert.StartsWith("       ^FO25,25^A^N,36,36^FDT#: ^FS", Form.BuildEvermarkLabel(new EvermarkLabel()));
        }

        [Fact]
        public void EndClosesTheRunAndShowsTheSummary()
        {
            Click(QueueLabel(), Ok);

            Assert.Empty(Click(Form.btnEndProductionRun));
            var run = Server().ProductionRuns.Single();
            Assert.Equal("CLOSED", run.Status);
            Assert.NotNull(run.CloseDate);
            Assert.Equal("Run: AGIS1 ended. Labels printed: 1", Form.lblProductionRun.Text);
            Assert.Empty(Form.tgInbound.Items);
            Assert.Empty(Form.tgOutbound.Items);
            Assert.Equal("", Settings.Read().InboundList);
            Assert.True(Form.btnStartProductionRun.Enabled);
            Assert.False(Form.btnEndProductionRun.Enabled);
        }
    }
}
