// Stand-in for NorthernApex.Evermark.Core, the client library of the production server, which
// cannot be had here: the messages and rows that the program names, with the members it uses.
using System;
using System.Collections.Generic;

namespace NorthernApex.Evermark.Core
{
    public enum ErrorCode
    {
        None,
        NotFound,
        Duplicate
    }

    public class CoreMessage
    {
        public bool IsError { get; set; }
        public ErrorCode ErrCode { get; set; }
        public string ErrMsg { get; set; }
    }

    public class CoreResponse : CoreMessage
    {
    }

    public class CoreProductionRunMasterResponse : CoreMessage
    {
        public List<ProductionRunMaster> ProductionRunList { get; set; }
    }

    public class CoreTicketLogResponse : CoreMessage
    {
        public string LabelNum { get; set; }
        public EvermarkLabel TicketResponse { get; set; }
    }

    public class CoreMachineCenterMasterResponse : CoreMessage
    {
        public List<MachineCenterMaster> MachineCenterList { get; set; }
    }

    public class MachineCenterMaster
    {
        public string MachineCenter { get; set; }
        public string InputQuantityUnit { get; set; }
    }

    public class ProductionRunMaster
    {
        public string ProdRun { get; set; }
        public string MachineID { get; set; }
        public string MachineCenter { get; set; }
        public DateTime? OpenDate { get; set; }
        public DateTime? CloseDate { get; set; }
        public string Status { get; set; }
        public string InputMaterial { get; set; }
        public string ItemCode { get; set; }
        public decimal MaterialAmtRequired { get; set; }
        public string MaterialUM { get; set; }
        public string ProductSize { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>A ticket of the log: the fields that a printed label shows.</summary>
    public class EvermarkLabel
    {
        public string LabelNum { get; set; }
        public string ItemCode { get; set; }
        public string ProductSize { get; set; }
        public string LF { get; set; }
        public string BF { get; set; }
        public string PC { get; set; }
        public string Lengths { get; set; }
        public string Vendor { get; set; }
        public string WorkCenter { get; set; }
        public string CountedBy { get; set; }
        public string DateField { get; set; }
        public string Type { get; set; }
    }

    /// <summary>A unit row: an outbound unit made from an inbound unit in a production run.</summary>
    public class UnitMaster
    {
        public UnitMaster()
        {
        }

        public UnitMaster(string prodRun, long inboundUnit, long outboundUnit, decimal quantity, string itemCode,
            int pieces, string quantityUnit, string productSize, int lengths, string machineCenter, string grade,
            string notes)
        {
            ProdRun = prodRun;
            InboundUnit = inboundUnit;
            OutboundUnit = outboundUnit;
            Quantity = quantity;
            ItemCode = itemCode;
            Pieces = pieces;
            QuantityUnit = quantityUnit;
            ProductSize = productSize;
            Lengths = lengths;
            MachineCenter = machineCenter;
            Grade = grade;
            Notes = notes;
        }

        public string ProdRun { get; set; }
        public long InboundUnit { get; set; }
        public long OutboundUnit { get; set; }
        public decimal Quantity { get; set; }
        public string ItemCode { get; set; }
        public int Pieces { get; set; }
        public string QuantityUnit { get; set; }
        public string ProductSize { get; set; }
        public int Lengths { get; set; }
        public string MachineCenter { get; set; }
        public string Grade { get; set; }
        public string Notes { get; set; }
    }
}
