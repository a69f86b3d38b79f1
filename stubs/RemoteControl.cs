// Stand-in for the production server that NorthernApex.Evermark.Core talks to, which cannot be had
// here. It keeps the server's tables in an XML file: loaded when made, saved after each insert or
// update, and every call is answered from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace NorthernApex.Evermark.Core
{
    public class ServerTables
    {
        public List<MachineCenterMaster> MachineCenters { get; set; } = new();
        public List<ProductionRunMaster> ProductionRuns { get; set; } = new();
        public List<EvermarkLabel> TicketLog { get; set; } = new();
        public List<UnitMaster> Units { get; set; } = new();
    }

    public class RemoteControl
    {
        private static readonly XmlSerializer Serializer = new(typeof(ServerTables));
        private readonly string mDataFile;
        private readonly ServerTables mTables;

        public RemoteControl(string dataFile)
        {
            mDataFile = dataFile;
            using var stream = File.OpenRead(dataFile);
            mTables = (ServerTables) Serializer.Deserialize(stream);
        }

        public bool MachineCenterMaster_GetAll(ref CoreMachineCenterMasterResponse response)
        {
            response = Found(new CoreMachineCenterMasterResponse { MachineCenterList = mTables.MachineCenters.ToList() },
                mTables.MachineCenters.Count > 0, "No machine centers.");
            return true;
        }

        public bool ProductionRunMaster_GetByProdRunAndMachineID(string prodRun, string machineId,
            ref CoreProductionRunMasterResponse response)
        {
            var runs = mTables.ProductionRuns.Where(r => r.ProdRun == prodRun && r.MachineID == machineId).ToList();
            response = Found(new CoreProductionRunMasterResponse { ProductionRunList = runs }, runs.Count > 0,
                $"No production run {prodRun} for machine {machineId}.");
            return true;
        }

        public bool ProductionRunMaster_Insert(ProductionRunMaster run, ref CoreResponse response)
        {
            response = Insert(mTables.ProductionRuns, run, r => r.ProdRun == run.ProdRun && r.MachineID == run.MachineID,
                $"Production run {run.ProdRun} for machine {run.MachineID} exists.");
            return true;
        }

        public bool ProductionRunMaster_Update(ProductionRunMaster run, ref CoreResponse response)
        {
            var index = mTables.ProductionRuns.FindIndex(r => r.ProdRun == run.ProdRun && r.MachineID == run.MachineID);
            response = Found(new CoreResponse(), index >= 0, $"No production run {run.ProdRun} for machine {run.MachineID}.");
            if (index < 0)
                return true;
            mTables.ProductionRuns[index] = run;
            Save();
            return true;
        }

        /// <summary>The highest numeric label number of the log. The stand-in keeps one log, so the
        /// prefix does not narrow it.</summary>
        public bool TicketLog_GetHighestLabelNum(string prefix, ref CoreTicketLogResponse response)
        {
            var numbers = mTables.TicketLog.Select(t => long.TryParse(t.LabelNum, out var n) ? n : (long?) null)
                .Where(n => n.HasValue).ToList();
            response = Found(new CoreTicketLogResponse { LabelNum = numbers.Max()?.ToString() }, numbers.Count > 0,
                "The ticket log is empty.");
            return true;
        }

        public bool TicketLog_GetByLabelNum(string labelNum, ref CoreTicketLogResponse response)
        {
            var ticket = mTables.TicketLog.FirstOrDefault(t => t.LabelNum == labelNum);
            response = Found(new CoreTicketLogResponse { LabelNum = ticket?.LabelNum, TicketResponse = ticket },
                ticket != null, $"No ticket {labelNum}.");
            return true;
        }

        public bool TicketLog_Insert(EvermarkLabel label, ref CoreResponse response)
        {
            response = Insert(mTables.TicketLog, label, t => t.LabelNum == label.LabelNum,
                $"Ticket {label.LabelNum} exists.");
            return true;
        }

        public bool UnitMaster_Insert(UnitMaster unit, ref CoreResponse response)
        {
            response = Insert(mTables.Units, unit,
                u => u.InboundUnit == unit.InboundUnit && u.OutboundUnit == unit.OutboundUnit,
                $"Unit {unit.InboundUnit}/{unit.OutboundUnit} exists.");
            return true;
        }

        private static T Found<T>(T response, bool found, string notFound) where T : CoreMessage
        {
            if (!found)
            {
                response.IsError = true;
                response.ErrCode = ErrorCode.NotFound;
                response.ErrMsg = notFound;
            }

            return response;
        }

        private CoreResponse Insert<T>(List<T> table, T row, Predicate<T> sameKey, string duplicate)
        {
            if (table.Exists(sameKey))
                return new CoreResponse { IsError = true, ErrCode = ErrorCode.Duplicate, ErrMsg = duplicate };
            table.Add(row);
            Save();
            return new CoreResponse();
        }

        private void Save()
        {
            using var stream = File.Create(mDataFile);
            Serializer.Serialize(stream, mTables);
        }
    }
}
