namespace GalriTec.Evermark.UnitMaster
{
    partial class FrmMain
    {
        private void InitializeComponent()
        {
            this.btnStartProductionRun = new System.Windows.Forms.Button();
            this.btnEndProductionRun = new System.Windows.Forms.Button();
            this.lblProductionRun = new System.Windows.Forms.Label();
            this.lblInboundTicket = new System.Windows.Forms.Label();
            this.txtInboundTicket = new System.Windows.Forms.TextBox();
            this.tgInbound = new DevExpress.XtraEditors.TileGroup();
            this.tgOutbound = new DevExpress.XtraEditors.TileGroup();
            this.SuspendLayout();
            // 
            // btnStartProductionRun
            // 
            this.btnStartProductionRun.Location = new System.Drawing.Point(12, 12);
            this.btnStartProductionRun.Name = "btnStartProductionRun";
            this.btnStartProductionRun.Size = new System.Drawing.Size(140, 50);
            this.btnStartProductionRun.Text = "START";
            this.btnStartProductionRun.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnStartProductionRun_MouseUp);
            // 
            // btnEndProductionRun
            // 
            this.btnEndProductionRun.Enabled = false;
            this.btnEndProductionRun.Location = new System.Drawing.Point(158, 12);
            this.btnEndProductionRun.Name = "btnEndProductionRun";
            this.btnEndProductionRun.Size = new System.Drawing.Size(140, 50);
            this.btnEndProductionRun.Text = "END";
            this.btnEndProductionRun.Click += new System.EventHandler(this.btnEndProductionRun_click);
            // 
            // lblProductionRun
            // 
            this.lblProductionRun.AutoSize = true;
            this.lblProductionRun.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.lblProductionRun.Location = new System.Drawing.Point(314, 24);
            this.lblProductionRun.Name = "lblProductionRun";
            this.lblProductionRun.Text = "Run:";
            // 
            // lblInboundTicket
            // 
            this.lblInboundTicket.AutoSize = true;
            this.lblInboundTicket.Location = new System.Drawing.Point(12, 79);
            this.lblInboundTicket.Name = "lblInboundTicket";
            this.lblInboundTicket.Text = "Inbound ticket:";
            // 
            // txtInboundTicket
            // 
            this.txtInboundTicket.Enabled = false;
            this.txtInboundTicket.Location = new System.Drawing.Point(110, 76);
            this.txtInboundTicket.Name = "txtInboundTicket";
            this.txtInboundTicket.Size = new System.Drawing.Size(188, 20);
            this.txtInboundTicket.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtInboundTicket_KeyDown);
            // 
            // tgInbound
            // 
            this.tgInbound.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tgInbound.Enabled = false;
            this.tgInbound.Location = new System.Drawing.Point(12, 110);
            this.tgInbound.Name = "tgInbound";
            this.tgInbound.Size = new System.Drawing.Size(430, 440);
            this.tgInbound.ItemClick += new System.EventHandler<DevExpress.XtraEditors.TileItemEventArgs>(this.tgInbound_ItemClick);
            this.tgInbound.Click += new System.EventHandler(this.tgInbound_Click);
            // 
            // tgOutbound
            // 
            this.tgOutbound.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tgOutbound.Enabled = false;
            this.tgOutbound.Location = new System.Drawing.Point(458, 110);
            this.tgOutbound.Name = "tgOutbound";
            this.tgOutbound.Size = new System.Drawing.Size(430, 440);
            this.tgOutbound.ItemClick += new System.EventHandler<DevExpress.XtraEditors.TileItemEventArgs>(this.tgOutbound_ItemClick);
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(900, 562);
            this.Controls.Add(this.btnStartProductionRun);
            this.Controls.Add(this.btnEndProductionRun);
            this.Controls.Add(this.lblProductionRun);
            this.Controls.Add(this.lblInboundTicket);
            this.Controls.Add(this.txtInboundTicket);
            this.Controls.Add(this.tgInbound);
            this.Controls.Add(this.tgOutbound);
            this.Name = "FrmMain";
            this.Text = "Unit Master";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Button btnStartProductionRun;
        internal System.Windows.Forms.Button btnEndProductionRun;
        internal System.Windows.Forms.Label lblProductionRun;
        internal System.Windows.Forms.Label lblInboundTicket;
        internal System.Windows.Forms.TextBox txtInboundTicket;
        internal DevExpress.XtraEditors.TileGroup tgInbound;
        internal DevExpress.XtraEditors.TileGroup tgOutbound;
    }
}
