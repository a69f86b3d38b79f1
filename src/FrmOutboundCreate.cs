using System;
using System.Windows.Forms;
using NorthernApex.Evermark.Core;

namespace GalriTec.Evermark.UnitMaster
{
    /// <summary>
    /// Creates an outbound label numbered labelNum at the machine center, dated today. OK queues
    /// it in the owner's print queue with a tile, and moves the owner's counter past it.
    /// </summary>
    public class FrmOutboundCreate : FrmTicket
    {
        private readonly FrmMain mOwner;
        private readonly int mLabelNum;

        public FrmOutboundCreate(FrmMain owner, MachineCenterMaster machineCenter, ProductionRunMaster prodRun,
            int labelNum)
            : base(new EvermarkLabel
            {
                LabelNum = labelNum.ToString(), WorkCenter = machineCenter.MachineCenter,
                DateField = DateTime.Today.ToShortDateString()
            }, false)
        {
            mOwner = owner;
            mLabelNum = labelNum;
            Text = $@"New outbound label {labelNum}, run {prodRun.ProdRun}";
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (DialogResult != DialogResult.OK)
                return;
            mOwner.PrintQueue.Add(mEvermarkLabel);
            mOwner.tgOutbound.Items.Add(FrmMain.CreateTile(mEvermarkLabel.LabelNum, mEvermarkLabel.ItemCode));
            mOwner.CurrentLabelNum = checked(mLabelNum + 1);
        }
    }
}
