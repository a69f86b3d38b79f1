// Stand-in for the tile control of DevExpress.XtraEditors, a commercial library that no registry
// here serves: a panel that lays out clickable tiles, each showing the text of its elements.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class TileGroup : FlowLayoutPanel
    {
        public TileGroup()
        {
            AutoScroll = true;
            Items = new TileItemCollection(this);
        }

        public TileItemCollection Items { get; }

        public event EventHandler<TileItemEventArgs> ItemClick;

        internal void OnItemClick(TileItem item)
        {
            ItemClick?.Invoke(this, new TileItemEventArgs(item));
        }
    }

    public class TileItemCollection : Collection<TileItem>
    {
        private readonly TileGroup mGroup;

        internal TileItemCollection(TileGroup group)
        {
            mGroup = group;
        }

        protected override void InsertItem(int index, TileItem item)
        {
            base.InsertItem(index, item);
            item.Click += OnTileClick;
            mGroup.Controls.Add(item);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Dispose();
            base.ClearItems();
        }

        private void OnTileClick(object sender, EventArgs e)
        {
            mGroup.OnItemClick((TileItem) sender);
        }
    }

    public class TileItem : Control
    {
        public TileItem()
        {
            Size = new Size(160, 70);
            Margin = new Padding(4);
            BackColor = Color.SteelBlue;
            ForeColor = Color.White;
            AppearanceItem = new TileItemAppearances(this);
        }

        public List<TileItemElement> Elements { get; } = new();

        public TileItemAppearances AppearanceItem { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, string.Join("\n", Elements.Select(x => x.Text)), Font, ClientRectangle,
                ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    public class TileItemElement
    {
        public string Text { get; set; }
    }

    public class TileItemAppearances
    {
        internal TileItemAppearances(Control tile)
        {
            Normal = new AppearanceObject(tile);
        }

        public AppearanceObject Normal { get; }
    }

    public class AppearanceObject
    {
        private readonly Control mTile;

        internal AppearanceObject(Control tile)
        {
            mTile = tile;
        }

        public Color BackColor
        {
            get => mTile.BackColor;
            set => mTile.BackColor = value;
        }
    }

    public class TileItemEventArgs : EventArgs
    {
        public TileItemEventArgs(TileItem item)
        {
            Item = item;
        }

        public TileItem Item { get; }
    }
}
