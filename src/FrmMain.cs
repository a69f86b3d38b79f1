/*
 * Drives a production-run screen: starting or resuming a run for the configured machine center,
 * scanning inbound tickets into tiles, printing outbound labels and ending the run with a summary.
 * FrmMain_Load must run first, since it builds the remote and printer controls and only then sets
 * the flag that the start, tile and end handlers check. Starting reuses the open server run named
 * from the saved run counter or inserts the next one, then enters the processing state, which
 * replays the ticket numbers saved in the configuration so a run left with units gets its tiles
 * back. Scanned tickets fill mOutboundUnitList and the inbound tiles. Clicking an outbound tile
 * whose number matches queued labels lets each be edited, writes unit and ticket-log rows to the
 * server and sends the text from BuildEvermarkLabel to the printer. Ending closes the run on the
 * server and clears the run's lists and the saved inbound numbers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.VisualBasic.CompilerServices;
using NorthernApex.Evermark.Core;
using NorthernApex.Logger;
using NorthernApex.Windows.Forms;

namespace GalriTec.Evermark.UnitMaster
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Processing enables scanning, both tile groups and the end button; Summary shows the run
        /// result and clears the run's state. SysStateChange acts on these two values only.
        /// </summary>
        private enum SysState
        {
            Processing,
            Summary
        }

        /// <summary>
        /// False until FrmMain_Load has built both controls; the start, tile and end handlers
        /// return at once while it is false, so they do not run before mRemoteControl and
        /// mPrinterControl exist.
        /// </summary>
        private bool AllowObjExecution;
        private RemoteControl mRemoteControl;
        private PrinterControl mPrinterControl;
        /// <summary>
        /// Loaded lazily by StartProductionRun; it stays null after a failed load, so the next
        /// start tries the load again.
        /// </summary>
        private List<MachineCenterMaster> mMachineCenterList;
        /// <summary>
        /// The entry matching the configured machine center; its InputQuantityUnit and
        /// MachineCenter feed new runs and every unit row written from an outbound click.
        /// </summary>
        private MachineCenterMaster mMachineCenter;
        /// <summary>
        /// The run in progress, either reused from the server or inserted by StartProductionRun;
        /// btnEndProductionRun_click closes it and the summary text reads its ProdRun.
        /// </summary>
        private ProductionRunMaster mProdRun;
        /// <summary>
        /// Labels awaiting print, matched by label number when an outbound tile is clicked. It is
        /// public, and FrmOutboundCreate receives this form, so that dialog can reach it; the
        /// summary state clears it.
        /// </summary>
        public readonly List<EvermarkLabel> PrintQueue = new();
        /// <summary>
        /// Next number for a new outbound label; refreshed from the server's highest AGIS label
        /// only while PrintQueue is empty, then handed to FrmOutboundCreate.
        /// </summary>
        public int CurrentLabelNum;
        /// <summary>
        /// One row per scanned inbound ticket, holding only InboundUnit; each becomes an outbound
        /// unit row when an outbound label is confirmed.
        /// </summary>
        private readonly List<NorthernApex.Evermark.Core.UnitMaster> mOutboundUnitList = new();
        /// <summary>
        /// Label numbers printed from outbound tiles in this run; only its Count is used, in the
        /// summary text, so printing the same number twice counts twice.
        /// </summary>
        private readonly List<string> LabelsCounter = new();

        public FrmMain()
        {
            InitializeComponent();
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Both data files are resolved against the application folder rather than the working
            // directory, so a different start folder does not change which files are read.
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            mRemoteControl = new RemoteControl(Path.Combine(folder, App.Configuration.ServerDataFile));
            mPrinterControl = new PrinterControl(Path.Combine(folder, App.Configuration.PrinterFile));
            AllowObjExecution = true;
        }

        private void MachineCenterListLoad()
        {
            CoreMachineCenterMasterResponse out2 = null;
            mRemoteControl.MachineCenterMaster_GetAll(ref out2);
            // On error the list is left as it was (null on the first load), which makes
            // StartProductionRun stop and retry the load on the next start.
            if (out2.IsError)
            {
                AppLogger.LogMsg(LogLevel.Err, "FrmMain.MachineCenterListLoad: Failed to load machine centers. ErrMsg: {0}",
                    out2.ErrMsg);
                BigMessageBox.Show(
                    $@"Failed to load machine centers. Error has been logged. Please contact HelpDesk. {out2.ErrMsg}",
                    @"Error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
                return;
            }

            mMachineCenterList = out2.MachineCenterList;
        }

        private void SysStateChange(SysState state)
        {
            // Processing leaves only End, the ticket box and the tile groups usable; Summary
            // reverses this so only Start is usable.
            var processing = state == SysState.Processing;
            btnStartProductionRun.Enabled = !processing;
            btnEndProductionRun.Enabled = txtInboundTicket.Enabled = tgInbound.Enabled = tgOutbound.Enabled = processing;
            if (processing)
            {
                // Entering processing replays the inbound numbers saved in the configuration, so a
                // run left with scanned units gets its tiles and unit rows back.
                checkIfProdRunWasExitedWithUnits();
                return;
            }

            // The text is built before LabelsCounter is cleared, so it reports this run's print
            // count.
            lblProductionRun.Text = $@"Run: {mProdRun.ProdRun} ended. Labels printed: {LabelsCounter.Count}";
            LabelsCounter.Clear();
            tgInbound.Items.Clear();
            tgOutbound.Items.Clear();
            PrintQueue.Clear();
            mOutboundUnitList.Clear();
            // Writing the emptied InboundList keeps the next Processing state from replaying this
            // run's tickets.
            App.Configuration.InboundList = "";
            App.Configuration.Write();
        }

        private void txtInboundTicket_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter with non-blank text acts; every other key types into the box as usual.
            if (e.KeyCode != Keys.Enter || string.IsNullOrWhiteSpace(txtInboundTicket.Text))
                return;
            // Suppressing the key press keeps Enter from reaching the text box as a character or
            // beep.
            e.SuppressKeyPress = true;
            // The trimmed text is the label number used for the lookup, the tile, the unit row and
            // the saved InboundList entry.
            CheckExistingTicket(txtInboundTicket.Text.Trim());
            // Cleared whether or not the ticket was found, ready for the next entry.
            txtInboundTicket.Clear();
        }

        /// <summary>
        /// Adds an inbound unit to the run when its ticket is in the log: a tile, a unit row for the
        /// commit loop, and its number in the saved InboundList.
        /// </summary>
        private void CheckExistingTicket(string labelNum)
        {
            CoreTicketLogResponse out2 = null;
            mRemoteControl.TicketLog_GetByLabelNum(labelNum, ref out2);
            // A failed lookup or a missing TicketResponse stops here, before any tile or unit row
            // is added.
            if (out2.IsError || out2.TicketResponse == null)
            {
                BigMessageBox.Show($@"Error: could not find ticket no.{labelNum}{Environment.NewLine}{out2.ErrMsg}",
                    @"Warning", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
                return;
            }

            // The tile and unit row are added before the duplicate check below, so entering the
            // same number twice gives two tiles and two unit rows while InboundList keeps it once.
            tgInbound.Items.Add(CreateTile(labelNum, out2.TicketResponse.ItemCode));
            // labelNum must be numeric: Conversions.ToLong throws for other text, and nothing in
            // this method catches it.
            mOutboundUnitList.Add(new NorthernApex.Evermark.Core.UnitMaster { InboundUnit = Conversions.ToLong(labelNum) });
            // Blank entries are dropped, so an empty InboundList yields an empty list rather than
            // one empty string; e.g. "1001,,1002" gives 1001 and 1002.
            var inboundList = App.Configuration.InboundList.Split(',').Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            // Already-saved numbers skip the write; this keeps checkIfProdRunWasExitedWithUnits,
            // which calls here for each saved number, from rewriting the configuration.
            if (inboundList.Contains(labelNum))
                return;
            inboundList.Add(labelNum);
            App.Configuration.InboundList = string.Join(",", inboundList);
            App.Configuration.Write();
        }

        /// <summary>A tile whose element 0 is the label number and element 1 the item code.</summary>
        internal static TileItem CreateTile(string labelNum, string itemCode)
        {
            var tile = new TileItem();
            tile.Elements.Add(new TileItemElement { Text = labelNum });
            tile.Elements.Add(new TileItemElement { Text = itemCode });
            return tile;
        }

        private void StartProductionRun()
        {
            if (!AllowObjExecution)
                return;
            checked
            {
                // The list is fetched once and reused on later starts; a failed load leaves it
                // null and the second check stops the start.
                if (mMachineCenterList == null)
                {
                    MachineCenterListLoad();
                }

                if (mMachineCenterList == null)
                    return;
                var machineCenterFound = false;
                // No break: the comparison is case-sensitive, and if several entries match the
                // configured machine center the last one wins.
                foreach (var c in mMachineCenterList)
                {
                    if (Operators.CompareString(c.MachineCenter, App.Configuration.MachineCenter, false) != 0)
                        continue;
                    machineCenterFound = true;
                    mMachineCenter = c;
                }

                // With no match, mMachineCenter keeps whatever it held before and the state does
                // not change.
                if (!machineCenterFound)
                {
                    BigMessageBox.Show(
                        $@"Error: could not find machine center:{App.Configuration.MachineCenter}",
                        @"Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1,
                        0);
                }
                else
                {
                    var createRun = true;
                    CoreProductionRunMasterResponse out2 = null;
                    // Looks up the run named from the saved counter; e.g. CurrentProductionRun 41
                    // queries AGIS41 for the configured MachineID.
                    mRemoteControl.ProductionRunMaster_GetByProdRunAndMachineID(
                        $@"AGIS{App.Configuration.CurrentProductionRun}", App.Configuration.MachineID, ref out2);
                    // The first returned run is reused only when its Status is not exactly
                    // "CLOSED" and it belongs to the configured machine center; any error, empty
                    // result or mismatch leads to a new run.
                    if (!out2.IsError &&
                        out2.ProductionRunList != null && out2.ProductionRunList.Count > 0 &&
                        Operators.CompareString(out2.ProductionRunList[0].Status, "CLOSED", false) != 0 &&
                        Operators.CompareString(out2.ProductionRunList[0].MachineCenter, App.Configuration.MachineCenter, false) == 0)
                    {
                        mProdRun = out2.ProductionRunList[0];
                        lblProductionRun.Text = $@"Run: AGIS{App.Configuration.CurrentProductionRun}";
                        createRun = false;
                    }

                    if (createRun)
                    {
                        CoreResponse out3 = null;
                        // A new run takes the next number without touching the counter yet; with
                        // counter 41 it is named AGIS42.
                        var productionRunMaster = new ProductionRunMaster
                        {
                            ProdRun = $@"AGIS{App.Configuration.CurrentProductionRun + 1}",
                            MachineID = App.Configuration.MachineID,
                            MachineCenter = App.Configuration.MachineCenter,
                            OpenDate = new DateTime?(DateTime.Now),
                            CloseDate = new DateTime?(),
                            Status = @"OPEN",
                            InputMaterial = 0.ToString(),
                            ItemCode = "",
                            MaterialAmtRequired = 0,
                            MaterialUM = mMachineCenter.InputQuantityUnit,
                            ProductSize = "",
                            TimeStamp = DateTime.Now
                        };
                        // mProdRun is assigned before the insert, so after a failed insert it
                        // holds the unsaved run while the state stays unchanged.
                        mProdRun = productionRunMaster;
                        mRemoteControl.ProductionRunMaster_Insert(mProdRun, ref out3);
                        if (out3.IsError)
                        {
                            BigMessageBox.Show(
                                $@"Failed to create production run: AGIS{App.Configuration.CurrentProductionRun + 1}, MachineID: {App.Configuration.MachineID} on server. ErrMsg: {out3.ErrMsg}",
                                @"Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                            return;
                        }

                        // The counter advances only after the server accepted the run, so 41
                        // becomes 42 and matches the name AGIS42; after a failed insert the next
                        // start tries AGIS42 again.
                        App.Configuration.CurrentProductionRun = App.Configuration.CurrentProductionRun + 1;
                        App.Configuration.Write();
                        lblProductionRun.Text = $@"Run: AGIS{App.Configuration.CurrentProductionRun}";
                    }

                    // Reached for both reused and newly inserted runs.
                    SysStateChange(SysState.Processing);
                }
            }
        }

        private void btnStartProductionRun_MouseUp(object sender, EventArgs e)
        {
            // The button text is reset before each attempt, whether the start succeeds or not.
            btnStartProductionRun.Text = @"START";
            StartProductionRun();
        }

        private void tgInbound_Click(object sender, EventArgs e)
        {
            if (!AllowObjExecution)
                return;
            checked
            {
                try
                {
                    // With no inbound tiles there are no unit rows to link, so no outbound dialog
                    // is opened.
                    if (tgInbound.Items.Count == 0)
                    {
                        BigMessageBox.Show("You must select a location to use.", @"Warning", MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                    }
                    else
                    {
                        // The label number is fetched from the server only while nothing is
                        // queued; with a non-empty queue CurrentLabelNum keeps its current value.
                        if (PrintQueue.Count == 0)
                        {
                            var out2 = new CoreTicketLogResponse();
                            mRemoteControl.TicketLog_GetHighestLabelNum("AGIS", ref out2);
                            // A response is usable when it carries a LabelNum or reports NotFound;
                            // anything else is logged and stops the click.
                            if (out2 != null && (out2.LabelNum != null || out2.ErrCode == ErrorCode.NotFound))
                            {
                                if (!out2.IsError || out2.ErrCode == ErrorCode.NotFound)
                                {
                                    // NotFound means no AGIS label exists yet, so numbering starts
                                    // at 1; otherwise it is the highest number plus one, e.g.
                                    // "1057" gives 1058. A non-error response with a blank
                                    // LabelNum leaves CurrentLabelNum unchanged.
                                    if (out2.ErrCode == ErrorCode.NotFound)
                                        CurrentLabelNum = 1;
                                    else if (!string.IsNullOrWhiteSpace(out2.LabelNum))
                                    {
                                        // Convert.ToInt32 throws on non-numeric or out-of-range
                                        // text, which lands in the catch below; the increment is
                                        // checked, so a value of int.MaxValue throws as well.
                                        CurrentLabelNum = Convert.ToInt32(out2.LabelNum);
                                        CurrentLabelNum++;
                                    }
                                }
                                else
                                {
                                    AppLogger.LogMsg(LogLevel.Err,
                                        "FrmMain.tgInbound_Click: Failed to obtain LabelNum from TicketLog. ErrMsg: {0}",
                                        out2.ErrMsg);
                                    BigMessageBox.Show(
                                        "Failed to obtain LabelNum from TicketLog. Error has been logged. Please contact HelpDesk.",
                                        "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand,
                                        MessageBoxDefaultButton.Button1, 0);
                                    return;
                                }
                            }
                            else
                            {
                                AppLogger.LogMsg(LogLevel.Err,
                                    "FrmMain.tgInbound_Click: Failed to obtain LabelNum from TicketLog. ErrMsg: {0}",
                                    out2?.ErrMsg);
                                BigMessageBox.Show(
                                    "Failed to obtain LabelNum from TicketLog. Error has been logged. Please contact HelpDesk.",
                                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1,
                                    0);
                                return;
                            }
                        }

                        // The dialog receives this form, the current machine center and run, and
                        // the label number; the using block disposes it once it closes.
                        using (var frmOutboundCreate = new FrmOutboundCreate(this, mMachineCenter, mProdRun,
                                   CurrentLabelNum))
                        {
                            frmOutboundCreate.ShowDialog();
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogMsg(LogLevel.Warn, "FrmMain.tgInbound_Click: Unhandled exception. ErrMsg: {0}",
                        ex.Message);
                    // Exceptions are logged as warnings and cleared, so the click ends without a
                    // message on screen.
                    ProjectData.ClearProjectError();
                }
            }
        }

        private void tgInbound_ItemClick(object sender, TileItemEventArgs e)
        {
            if (!AllowObjExecution)
                return;
            checked
            {
                try
                {
                    var item = e.Item;
                    // Element 0 holds the label number, as laid out by CreateTile.
                    var labelNum = item.Elements[0].Text;
                    CoreTicketLogResponse out2 = null;
                    // The ticket is reloaded from the server on each click, since the tile itself
                    // carries only its two text elements.
                    mRemoteControl.TicketLog_GetByLabelNum(labelNum, ref out2);
                    if (!out2.IsError && out2.TicketResponse != null)
                    {
                        using var frmTicket = new FrmTicket(out2.TicketResponse, true);
                        if (frmTicket.ShowDialog() == DialogResult.OK)
                        {
                            // The server's ticket is printed, not anything from the dialog, once
                            // the dialog returns OK.
                            var labelFormat = BuildEvermarkLabel(out2.TicketResponse);
                            mPrinterControl.SendLabelFormat(labelFormat);
                        }
                    }
                    else
                    {
                        BigMessageBox.Show(
                            $@"Error: could not find ticket no.{Environment.NewLine}{out2.ErrMsg}", @"Warning",
                            MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogMsg(LogLevel.Warn, "FrmMain.tgInbound_ItemClick: Unhandled exception. ErrMsg: {0}",
                        ex.Message);
                    ProjectData.ClearProjectError();
                }
            }
        }

        private void tgOutbound_ItemClick(object sender, TileItemEventArgs e)
        {
            if (!AllowObjExecution)
                return;
            checked
            {
                try
                {
                    // Records whether any PrintQueue entry matched; if none did, the click falls
                    // back to reprinting the server's ticket below.
                    var queued = false;
                    var item = e.Item;
                    var labelNum = item.Elements[0].Text;
                    // Maps each queued label confirmed in this click to its edited copy until that
                    // copy is printed; it lives only for this click.
                    var dictionary = new Dictionary<EvermarkLabel, EvermarkLabel>();
                    foreach (var evermarkLabel in PrintQueue.ToList())
                    {
                        // The match is case-sensitive, and every queued label with this number is
                        // offered in turn, each with its own dialog.
                        if (Operators.CompareString(evermarkLabel.LabelNum, labelNum, false) != 0)
                            continue;
                        queued = true;
                        using FrmTicket frmTicket = new(evermarkLabel, false);
                        if (frmTicket.ShowDialog() == DialogResult.OK)
                        {
                            // The edited label comes from the dialog's mEvermarkLabel; that copy,
                            // not the queued original, is logged and printed.
                            dictionary[evermarkLabel] = frmTicket.mEvermarkLabel;
                            // Each unit in the list gets an outbound row. The
                            // outbound row is keyed by its inbound unit, and the inbound row is
                            // keyed by the label number twice.
                            // The inbound row, the ticket log insert and the print happen once,
                            // until the label is printed.
                            foreach (var unitMaster in mOutboundUnitList)
                            {
                                // For inbound units 1001 and 1002 and label 1058, the first pass
                                // inserts the outbound row for 1001, then the inbound row, the
                                // ticket log and the print; the dictionary entry is then gone, so
                                // the second pass inserts the 1002 outbound row and skips the
                                // rest.
                                NorthernApex.Evermark.Core.UnitMaster outboundUnit = new(mProdRun.ProdRun, unitMaster.InboundUnit,
                                    Conversions.ToLong(labelNum), 0M, "", 0, mMachineCenter.InputQuantityUnit, "", 0,
                                    mMachineCenter.MachineCenter, "", "");
                                NorthernApex.Evermark.Core.UnitMaster inboundUnit = new(mProdRun.ProdRun, Conversions.ToLong(labelNum),
                                    Conversions.ToLong(labelNum), 0M, "", 0, mMachineCenter.InputQuantityUnit, "", 0,
                                    mMachineCenter.MachineCenter, "", "");
                                CoreResponse out2 = null;
                                if (mRemoteControl.UnitMaster_Insert(outboundUnit, ref out2))
                                {
                                    // A server-side error reported after a successful call skips
                                    // this unit with no message or log.
                                    if (out2.IsError) continue;
                                    // Once the label has been printed its key is removed, so later
                                    // units stop here after their own outbound row.
                                    if (!dictionary.ContainsKey(evermarkLabel)) continue;

                                    if (mRemoteControl.UnitMaster_Insert(inboundUnit, ref out2))
                                    {
                                        if (out2.IsError) continue;

                                        CoreResponse out3 = null;
                                        mRemoteControl.TicketLog_Insert(frmTicket.mEvermarkLabel, ref out3);
                                        
                                        // On a ticket log failure the label stays in the
                                        // dictionary, so the next unit retries the inbound insert
                                        // and the ticket log.
                                        if (out3.IsError)
                                        {
                                            AppLogger.LogMsg(LogLevel.Err,
                                                "FrmMain.tgOutbound_ItemClick: Failed to perform TicketLog_Insert. ErrMsg: {0}",
                                                out3.ErrMsg);
                                            BigMessageBox.Show(
                                                $@"Failed to perform TicketLog insert. Error will be logged. Please contact HelpDesk. {out3.ErrMsg}",
                                                @"Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand,
                                                MessageBoxDefaultButton.Button1, 0);
                                            continue;
                                        }

                                        var labelFormat = BuildEvermarkLabel(frmTicket.mEvermarkLabel);
                                        mPrinterControl.SendLabelFormat(labelFormat);
                                        // Counted only after the print is sent; the printed label
                                        // itself stays in PrintQueue.
                                        LabelsCounter.Add(frmTicket.mEvermarkLabel.LabelNum);
                                        // The dark green tile marks the label as printed.
                                        item.AppearanceItem.Normal.BackColor = Color.DarkGreen;
                                        // Removing the entry also keeps the cancel path from
                                        // swapping a printed label back into the queue.
                                        dictionary.Remove(evermarkLabel);
                                    }
                                    else
                                    {
                                        // A false return from the inbound insert is shown and
                                        // logged, and the loop moves on to the next unit.
                                        BigMessageBox.Show(
                                            $@"Failed to add InboundUnit to UnitMaster.{Environment.NewLine}{out2.ErrMsg}",
                                            Conversions.ToString(0), MessageBoxButtons.OK,
                                            MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
                                        AppLogger.LogMsg(
                                            LogLevel.Warn,
                                            "FrmMain.tgOutbound_ItemClick: Failed to add evermarkLabel to unitMaster. ErrMsg: {0}",
                                            out2.ErrMsg);
                                    }
                                }
                                else
                                {
                                    // A false return from the outbound insert is shown and logged;
                                    // the inbound row, ticket log and print are not attempted for
                                    // this unit.
                                    BigMessageBox.Show(
                                        $@"Failed to add OutboundUnit to UnitMaster.{Environment.NewLine}{out2.ErrMsg}",
                                        Conversions.ToString(0), MessageBoxButtons.OK,
                                        MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
                                    AppLogger.LogMsg(
                                        LogLevel.Warn,
                                        "FrmMain.tgOutbound_ItemClick: Failed to add evermarkLabel to unitMaster. ErrMsg: {0}",
                                        out2.ErrMsg);
                                }
                            }
                        }
                        else
                        {
                            // Cancel path: queued labels edited earlier in this loop are replaced
                            // by their edited versions. This removes and re-adds items in
                            // PrintQueue, which is safe because the outer foreach runs over a copy.
                            foreach (var keyValuePair in dictionary)
                            {
                                // The edited copy is appended, so it moves to the end of
                                // PrintQueue.
                                PrintQueue.Remove(keyValuePair.Key);
                                PrintQueue.Add(keyValuePair.Value);
                            }
                        }
                    }

                    // Labels not in the queue are treated like inbound tiles: reloaded from the
                    // server and printed as stored once the dialog returns OK.
                    if (!queued)
                    {
                        CoreTicketLogResponse out3 = null;
                        mRemoteControl.TicketLog_GetByLabelNum(labelNum, ref out3);
                        if (!out3.IsError && out3.TicketResponse != null)
                        {
                            using var frmTicket = new FrmTicket(out3.TicketResponse, true);
                            if (frmTicket.ShowDialog() == DialogResult.OK)
                            {
                                var labelFormat = BuildEvermarkLabel(out3.TicketResponse);
                                mPrinterControl.SendLabelFormat(labelFormat);
                            }
                        }
                        else
                        {
                            BigMessageBox.Show(
                                $@"Error: could not find ticket no.{Environment.NewLine}{out3.ErrMsg}", @"Warning",
                                MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the click with a message and a warning log; edits still
                    // held only in the dictionary are dropped.
                    BigMessageBox.Show(string.Concat("Failed to obtain EvermarkLabel. ErrMsg: ", ex.Message),
                        Conversions.ToString(0), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1,
                        0);
                    AppLogger.LogMsg(LogLevel.Warn, "Failed To Process Ticket. ErrMsg: {0}", ex.Message);
                    ProjectData.ClearProjectError();
                }
            }
        }

        public void checkIfProdRunWasExitedWithUnits()
        {
            // A blank InboundList means no unfinished units, so nothing is replayed.
            if (string.IsNullOrWhiteSpace(App.Configuration.InboundList)) return;

            // Each non-blank number goes through the same lookup as a typed ticket; a number no
            // longer found in the ticket log shows a warning and stays in InboundList.
            var str = App.Configuration.InboundList.Split(',').ToList();
            foreach (var item in str)
            {
                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }

                CheckExistingTicket(item);
            }
        }

        /// <summary>
        /// Returns the printer text for a label, or null if building or formatting throws; both
        /// callers pass the result straight to SendLabelFormat.
        /// </summary>
        public string BuildEvermarkLabel(EvermarkLabel EvermarkLabel)
        {
            try
            {
                string result = "";
                // An item code containing "log" in any casing gets an extra banner. A null
                // ItemCode gets none.
                if (EvermarkLabel.ItemCode?.ToLower().Contains("log") == true)
                {
                    // The banner is followed directly by the type section, with no line break
                    // between them.
                    result = result + "\r\n" +
                             "     _|_|      _|_|_|    _|_|_|\r\n   _|    _|  _|        _|      \r\n   _|_|_|_|  _|  _|_|  _|      \r\n   _|    _|  _|    _|  _|      \r\n   _|    _|    _|_|_|    _|_|_|";
                }
                // Type is matched exactly and case-sensitively. The four named types get banner
                // text with no placeholders, so string.Format leaves it unchanged and none of the
                // label's fields appear; any other Type, null included, gets the field template.
                switch (EvermarkLabel.Type)
                {
                    case "Scrap":
                        result += "             _|_|_|   _|_|_|_|    _|_|    _|_|_|     _|_|_|\r\n           _|           _|      _|    _|  _|    _|  _|    _|\r\n             _|_|       _|      _|_|_|_|  _|_|_|     _|    _|\r\n                 _|     _|      _|    _|  _|    _|    _|    _|\r\n           _|_|_|       _|      _|    _|  _|    _|  _|_|_|";
                        break;
                    case "Recycle":
                        result += "     _|_|_|     _|_|_|    _|_|_|  _|    _|    _|_|_|   _|        _|_|_|_|\r\n   _|    _|   _|         _|    _|    _|  _|       _|           _|    \r\n   _|_|_|     _|         _|    _|_|_|_|  _|       _|_|_|      _|    \r\n   _|    _|   _|         _|    _|    _|  _|       _|           _|    \r\n   _|    _|     _|_|_|    _|_|_|  _|    _|   _|_|_|  _|_|_|_|    _|    ";
                        break;
                    case "Default":
                        result += "           _|_|_|     _|_|        _|_|_|   _|    _|   _|         _|_|_|_|   _|_|_|  \r\n         _|          _|    _|    _|         _|    _|   _|         _|           _|    _|\r\n           _|        _|_|_|_|    _|         _|_|_|_|   _|         _|_|_|       _|    _|\r\n             _|      _|    _|    _|         _|    _|   _|         _|           _|    _|\r\n         _|_|_|  _|  _|    _|    _|_|_|  _|  _|    _|    _|_|_|  _|_|_|_|   _|_|_|  ";
                        break;
                    case "Cull":
                        result += "             _|_|     _|    _|  _|        _|       \r\n           _|    _|   _|    _|  _|        _|    \r\n           _|         _|    _|  _|        _|    \r\n           _|         _|    _|  _|        _|    \r\n             _|_|       _|_|     _|_|_|_|  _|_|_|";
                        break;
                    default:
                        // Fallback label body in printer command markup; the numbered placeholders
                        // {0} to {10} are filled by the string.Format call below, in the order of
                        // its arguments.
                        result += "       ^FO25,25^A^N,36,36^FDT#: {0}^FS\r\n       ^FO25,60^A^N,36,36^FDITEM: {1}^FS\r\n       ^FO25,95^A0,36,36^FDSIZE: {2}^FS\r\n       ^FO25,130^A0,36,36^FDLF: {3} ^FS\r\n       ^FO25,170^A0,36,36^FDBF: {4}^FS\r\n       ^FO25,205^A0,36,36^FDPC: {5}^FS\r\n       ^FO25,240^A0,36,36^FDLENGTHS: {6}^FS\r\n       ^FO25,280^A0,36,36^FDVENDOR:{7}^FS\r\n       ^FO25,315^A0,36,36^FDSAMPLEMILL^FS\r\n       ^FO25,350^A0,36,36^FDCOUNTED BY {9}^FS\r\n       ^FO25,385^A0,36,36^FDDATE: {10}^FS";
                        break;
                }
                // Argument order must match the placeholder indexes in the templates. The format
                // list holds twelve values: {9} receives CountedBy and {10} DateField, while
                // WorkCenter ({8}) and Type are passed but never referenced. Any literal brace in a
                // template would make string.Format throw, and that exception is caught below.
                result = string.Format(result, SafeReplace(EvermarkLabel.LabelNum),
                    SafeReplace(EvermarkLabel.ItemCode), SafeReplace(EvermarkLabel.ProductSize),
                    SafeReplace(EvermarkLabel.LF), SafeReplace(EvermarkLabel.BF), SafeReplace(EvermarkLabel.PC),
                    SafeReplace(EvermarkLabel.Lengths), SafeReplace(EvermarkLabel.Vendor),
                    SafeReplace(EvermarkLabel.WorkCenter), SafeReplace(EvermarkLabel.CountedBy),
                    SafeReplace(EvermarkLabel.DateField), SafeReplace(EvermarkLabel.Type));
                return result;
            }
            catch (Exception ex)
            {
                // The exception is recorded and cleared at once; the caller sees only the null
                // return.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return null;
        }

        public string SafeReplace(string value)
        {
            // Null or empty gives an empty string. Otherwise '^' and '~' become '.', so field text
            // cannot start a command in the printer markup, where '^' opens each command in the
            // template; e.g. "A^B~C" becomes "A.B.C".
            return string.IsNullOrEmpty(value) ? string.Empty : value.Replace('^', '.').Replace('~', '.');
        }

        private void btnEndProductionRun_click(object sender, EventArgs e)
        {
            if (!AllowObjExecution)
                return;
            // The in-memory run is marked closed before the update, so after a failed update
            // mProdRun already reads CLOSED while the screen stays in processing and End can be
            // pressed again.
            mProdRun.CloseDate = new DateTime?(DateTime.Now);
            mProdRun.Status = @"CLOSED";
            mProdRun.TimeStamp = DateTime.Now;
            CoreResponse out2 = null;
            mRemoteControl.ProductionRunMaster_Update(mProdRun, ref out2);
            // Only a successful update moves to the summary state, which clears the run's lists
            // and saved inbound numbers.
            if (out2.IsError)
            {
                BigMessageBox.Show(
                    $@"Failed to close production run: AGIS{App.Configuration.CurrentProductionRun}, MachineID: {App.Configuration.MachineID} on server. ErrMsg: {out2.ErrMsg}",
                    @"Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
            }
            else
            {
                SysStateChange(SysState.Summary);
            }
        }
    }
}
