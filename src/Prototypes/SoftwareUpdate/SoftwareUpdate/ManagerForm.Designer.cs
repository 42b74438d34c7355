using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SoftwareUpdate
{
	public partial class ManagerForm : Form
	{
		// testing methods (must be public to be marshaled)
		
		public int Testing_GetNumberDisplayedProducts()
		{
			return mProductList.Items.Count;
		}
		public int Testing_GetRowIndex(string searchName)
		{
			foreach (ListViewItem row in mProductList.Items)
			{
				string name = row.SubItems[1].Text;	// product name column
				if (name.IndexOf(searchName) == 0)
					return row.Index;
			}
			return -1;
		}
		public string Testing_GetProductName(int row)
		{
			if (row >= 0 && row < mProductList.Items.Count)
				return mProductList.Items[row].SubItems[1].Text;	// product name column
			else
				return "";
		}
		public bool Testing_HasEnableCheckBox(int row)
		{
			if (row < 0 || row >= mProductList.Items.Count)
				return false;
			
			ListViewItem rowItem = mProductList.Items[row];
			ProductInfo info = (ProductInfo)rowItem.Tag;
			if (info == null)
				return false;
			
			return info.mHasEnable;
		}
		public bool Testing_GetEnableState(int row)
		{
			if (row < 0 || row >= mProductList.Items.Count)
				return false;
			
			ListViewItem rowItem = mProductList.Items[row];
			ProductInfo info = (ProductInfo)rowItem.Tag;
			if (info == null)
				return false;
			
			return info.mCheckEnable;
		}
		public bool Testing_SetEnableState(int row, bool enable)
		{
			ProductInfo info = null;
			if (row < 0 || row >= mProductList.Items.Count)
				return false;
			
			ListViewItem rowItem = mProductList.Items[row];
			info = (ProductInfo)rowItem.Tag;
			if (info != null && info.mHasEnable)
			{
				info.mCheckEnable = enable;
				Rectangle r = rowItem.Bounds;
				// invalidate the row, but leave the background intact
				mProductList.Invalidate(r);
				return true;
			}
			return false;
		}
		public bool Testing_HasDownloadButton(int row)
		{
			if (row < 0 || row >= mProductList.Items.Count)
				return false;
			
			ListViewItem rowItem = mProductList.Items[row];
			ProductInfo info = (ProductInfo)rowItem.Tag;
			if (info == null)
				return false;
			
			return info.mHasDownload;
		}
		public bool Testing_GetDownloadState(int row)
		{
			if (row < 0 || row >= mProductList.Items.Count)
				return false;
			
			ListViewItem rowItem = mProductList.Items[row];
			ProductInfo info = (ProductInfo)rowItem.Tag;
			if (info == null)
				return false;
			
			return info.mCheckDownload;
		}
		public bool Testing_SetDownloadState(int row, bool download)
		{
			ProductInfo info = null;
			if (row < 0 || row >= mProductList.Items.Count)
				return false;
			
			ListViewItem rowItem = mProductList.Items[row];
			info = (ProductInfo)rowItem.Tag;
			if (info != null && info.mHasDownload)
			{
				info.mCheckDownload = download;
				Rectangle r = rowItem.Bounds;
				// invalidate the row, but leave the background intact
				mProductList.Invalidate(r);
				return true;
			}
			return false;
		}

		// logical methods
		
		protected void UpdateDownloadText()
		{
			String sizeText = "";
			
			double size = mDownloadSize / 1024.0;
			double units = size/1024.0;
			if( units > 1.0 )
				size = units;
				
			String label = ( units > 1.0 ) ? "MB" : "KB";
			
			if( mNumDownloads > 1 )
				sizeText = String.Format(kDownloadPluralText, mNumDownloads, size, label);
			else if( mNumDownloads == 1 )
				sizeText = String.Format(kDownloadSingleText, mNumDownloads, size, label);

			mSizeLabel.Text = sizeText;
		}
		
		protected Guid GetSelectedProduct()
		{
			ProductInfo info = null;
			if (mProductList.SelectedItems.Count > 0)
			{
				info = (ProductInfo)mProductList.SelectedItems[0].Tag;
				if (info != null)
					return info.mId;
			}

			return Guid.Empty;
		}
		
		private static string kStringResource = "SoftwareUpdate.Strings";
		public enum ColumnIndex
		{
			kInvalidColumnIdx = -1,
			kEnableColumnIdx = 0,
			kProductColumnIdx,
			kDownloadColumnIdx,
			kEndColumnIdx,
		};
		private static string kDownloadPluralText = null;
		private static string kDownloadSingleText = null;
		private static string kUpdateText = null;
		private static string kAppGroup = null;
		private static string kExtGroup = null;
		private static string kGeneralGroup = null;
		private static string kCustomGroup = null;
		private static string kEnable = null;
		private static string kDisable = null;
		private static string kInstallDownload = null;
		private static string kUpdateDownload = null;
		private static string kCancelDownload = null;
		private static string kQueuedDownload = null;
		private static string kReaderDownload = null;
		private static string kEnableColumn = null;
		private static string kProductColumn = null;
		private static string kDownloadColumn = null;
		
		unsafe private ManagerInterface* mHost = null;
		private int mNumDownloads = 0;
		private int mDownloadSize = 0;
		private bool mFirstBlankNav = true;
		private bool mAllowSettings;
		private bool mSortAscend = true;
		private ColumnIndex mCurrentColumn = ColumnIndex.kInvalidColumnIdx;
		private bool mSuppressSearchCategoryInteraction = false;
		
		private ProductState mMouseHover;
		private ProductState mMouseCapture;
		
		private Dictionary<Guid, ProductInfo> mInfoCache;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

        unsafe private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagerForm));
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mSchedule = new System.Windows.Forms.Button();
            this.mProductList = new SoftwareUpdate.BufferedListView();
            this.mEnableHdr = new System.Windows.Forms.ColumnHeader();
            this.mProductHdr = new System.Windows.Forms.ColumnHeader();
            this.mDownloadHdr = new System.Windows.Forms.ColumnHeader();
            this.mHeaderImageList = new System.Windows.Forms.ImageList(this.components);
            this.mUpdate = new System.Windows.Forms.Button();
            this.mSearch = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label searchLabel = new System.Windows.Forms.Label();
            this.mSizeLabel = new System.Windows.Forms.Label();
            this.mCategoryList = new SoftwareUpdate.BufferedListView();
            this.mCategoryHdr = new System.Windows.Forms.ColumnHeader();
            this.mProductInfo = new SoftwareUpdate.SUWebBrowser();
            this.mImageList = new System.Windows.Forms.ImageList(this.components);
            this.mInfoBorder = new System.Windows.Forms.Panel();
            this.mUpdateLabel = new System.Windows.Forms.Label();
            this.mHelp = new System.Windows.Forms.Button();
            this.mWideImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // SrchLabel
            // 
            resources.ApplyResources(searchLabel, "SrchLabel");
            searchLabel.SetBounds(searchLabel.Left - (int)(System.Math.Ceiling((DpiUtil.GetDpiScale(this.Handle.ToInt32()) - 1.0) * searchLabel.Width)),
                searchLabel.Top, (int)System.Math.Ceiling(searchLabel.Width * DpiUtil.GetDpiScale(this.Handle.ToInt32())), searchLabel.Height);
            searchLabel.CausesValidation = false;
            searchLabel.Name = "SrchLabel";
            // 
            // mOK
            // 
            this.mOK.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.mOK, "mOK");
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Name = "mOK";
            this.mOK.UseVisualStyleBackColor = true;
            this.mOK.Click += new System.EventHandler(this.OK_Click);
            // 
            // mCancel
            // 
            this.mCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.mCancel, "mCancel");
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Name = "mCancel";
            this.mCancel.UseVisualStyleBackColor = true;
            // 
            // mSchedule
            // 
            this.mSchedule.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.mSchedule, "mSchedule");
            this.mSchedule.Name = "mSchedule";
            this.mSchedule.UseVisualStyleBackColor = true;
            this.mSchedule.Click += new System.EventHandler(this.Schedule_Click);
            // 
            // mProductList
            // 
            resources.ApplyResources(this.mProductList, "mProductList");
            this.mProductList.AutoArrange = false;
            this.mProductList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mEnableHdr,
            this.mProductHdr,
            this.mDownloadHdr});
            this.mProductList.FullRowSelect = true;
            this.mProductList.HideSelection = false;
            this.mProductList.MultiSelect = false;
            this.mProductList.Name = "mProductList";
            this.mProductList.OwnerDraw = true;
            this.mProductList.ShowGroups = false;
            this.mProductList.SmallImageList = this.mHeaderImageList;
            this.mProductList.UseCompatibleStateImageBehavior = false;
            this.mProductList.View = System.Windows.Forms.View.Details;
            this.mProductList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.ProductList_DrawColumnHeader);
            this.mProductList.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.ProductList_DrawItem);
            this.mProductList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ProductList_MouseUp);
            this.mProductList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ProductList_ColumnClick);
            this.mProductList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.ProductList_ColumnWidthChanging);
            this.mProductList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ProductList_MouseMove);
            this.mProductList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ProductList_MouseDown);
            this.mProductList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ProductList_ItemSelectionChanged);
            this.mProductList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.ProductList_DrawSubItem);
            this.mProductList.MouseEnter += new System.EventHandler(this.ProductList_MouseEnter);
            this.mProductList.MouseLeave += new System.EventHandler(this.ProductList_MouseLeave);
            // 
            // mEnableHdr
            // 
            resources.ApplyResources(this.mEnableHdr, "mEnableHdr");
            // 
            // mProductHdr
            // 
            resources.ApplyResources(this.mProductHdr, "mProductHdr");
            // 
            // mDownloadHdr
            // 
            resources.ApplyResources(this.mDownloadHdr, "mDownloadHdr");
			this.mProductList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.None);
			// 
			// mHeaderImageList
			// 
			this.mHeaderImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mHeaderImageList.ImageStream")));
			this.mHeaderImageList.TransparentColor = global::System.Drawing.Color.Transparent;
			this.mHeaderImageList.Images.SetKeyName(0, "Ascend.png");
			this.mHeaderImageList.Images.SetKeyName(1, "Descend.png");
			// 
			// mUpdate
			// 
			this.mUpdate.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			resources.ApplyResources(this.mUpdate, "mUpdate");
			this.mUpdate.Name = "mUpdate";
			this.mUpdate.UseVisualStyleBackColor = true;
			this.mUpdate.Click += new System.EventHandler(this.Update_Click);
			// 
			// mSearch
			// 
			resources.ApplyResources(this.mSearch, "mSearch");
			this.mSearch.Name = "mSearch";
			this.mSearch.TextChanged += new System.EventHandler(this.SearchEdit_TextChanged);
			this.mSearch.MouseEnter += new System.EventHandler(this.SearchEdit_MouseEnter);
			// 
			// mSizeLabel
			// 
			resources.ApplyResources(this.mSizeLabel, "mSizeLabel");
			this.mSizeLabel.Name = "mSizeLabel";
			// 
			// mCategoryList
			// 
			this.mCategoryList.AutoArrange = false;
			this.mCategoryList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mCategoryHdr});
			this.mCategoryList.FullRowSelect = true;
			this.mCategoryList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.mCategoryList.HideSelection = false;
			resources.ApplyResources(this.mCategoryList, "mCategoryList");
			this.mCategoryList.Name = "mCategoryList";
			this.mCategoryList.UseCompatibleStateImageBehavior = false;
			this.mCategoryList.View = System.Windows.Forms.View.Details;
			this.mCategoryList.SelectedIndexChanged += new System.EventHandler(this.CategoryList_SelectedIndexChanged);
			this.mCategoryList.MouseEnter += new System.EventHandler(this.CategoryList_MouseEnter);
			this.mCategoryList.MouseLeave += new System.EventHandler(this.CategoryList_MouseLeave);
			// 
			// mCategoryHdr
			// 
			resources.ApplyResources(this.mCategoryHdr, "mCategoryHdr");
			// 
			// mProductInfo
			// 
			this.mProductInfo.IsWebBrowserContextMenuEnabled = false;
			resources.ApplyResources(this.mProductInfo, "mProductInfo");
			this.mProductInfo.Name = "mProductInfo";
			this.mProductInfo.TabStop = false;
			this.mProductInfo.Url = new System.Uri("", System.UriKind.Relative);
			this.mProductInfo.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.ProductInfo_Navigating);
			// 
			// mImageList
			// 
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = global::System.Drawing.Color.Transparent;
			this.mImageList.Images.SetKeyName(0, "arrow_down_green.png");
			this.mImageList.Images.SetKeyName(1, "close_16x16.png");
			// 
			// mInfoBorder
			// 
			this.mInfoBorder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.mInfoBorder, "mInfoBorder");
			this.mInfoBorder.Name = "mInfoBorder";
			// 
			// mUpdateLabel
			// 
			resources.ApplyResources(this.mUpdateLabel, "mUpdateLabel");
			this.mUpdateLabel.CausesValidation = false;
			this.mUpdateLabel.Name = "mUpdateLabel";
			// 
			// mHelp
			// 
			this.mHelp.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			resources.ApplyResources(this.mHelp, "mHelp");
			this.mHelp.CausesValidation = false;
			this.mHelp.Name = "mHelp";
			this.mHelp.UseVisualStyleBackColor = true;
			this.mHelp.Click += new System.EventHandler(this.Help_Click);
			// 
			// mWideImageList
			// 
			this.mWideImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mWideImageList.ImageStream")));
			this.mWideImageList.TransparentColor = global::System.Drawing.Color.Transparent;
			this.mWideImageList.Images.SetKeyName(0, "New-icon.png");
			// 
			// ManagerForm
			// 
			this.AcceptButton = this.mOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CancelButton = this.mCancel;
			this.Controls.Add(this.mHelp);
			this.Controls.Add(this.mUpdateLabel);
			this.Controls.Add(this.mProductInfo);
			this.Controls.Add(this.mCategoryList);
			this.Controls.Add(this.mSizeLabel);
			this.Controls.Add(searchLabel);
			this.Controls.Add(this.mSearch);
			this.Controls.Add(this.mUpdate);
			this.Controls.Add(this.mProductList);
			this.Controls.Add(this.mSchedule);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mInfoBorder);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManagerForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ManagerForm_Layout);
			this.ResumeLayout(false);
			this.PerformLayout();
			this.MouseEnter += new System.EventHandler(this.ManagerForm_MouseEnter);
		}
		#endregion

        private unsafe void ManagerForm_Layout(object sender, LayoutEventArgs e)
        {
            // Calculate auto-scale factor
            double scale = DpiUtil.GetDpiScale(this.Handle.ToInt32());
            int hMargin = (int)(scale * 6);

			// Scale column widths
			mCategoryHdr.Width = (int)(195 * scale);
			mEnableHdr.Width = (int)(45 * scale);
			mProductHdr.Width = (int)(215 * scale);
			mDownloadHdr.Width = (int)(80 * scale);
			this.mCategoryList.Left = (int)(scale * 12);
			
			// Lay out the category list
			this.mCategoryList.Height = ClientSize.Height / 2 - this.mCategoryList.Top;
			
			// Lay out the product list
			this.mProductList.Left = this.mCategoryList.Right + hMargin;
			this.mProductList.Height = this.mCategoryList.Height;
			this.mProductList.Width = ClientSize.Width - this.mCategoryList.Left - this.mProductList.Left;
			
			// Lay out the product info
			this.mInfoBorder.Left = this.mCategoryList.Left;
			this.mInfoBorder.Top = this.mProductList.Bottom + hMargin;
			this.mInfoBorder.Height = ClientSize.Height - (mUpdate.Height + this.mUpdateLabel.Height
				+ mCategoryList.Left + hMargin * 2) - this.mInfoBorder.Top;
			this.mInfoBorder.Width = ClientSize.Width - this.mCategoryList.Left * 2;
			
			this.mProductInfo.Left = this.mInfoBorder.Left + 2;
			this.mProductInfo.Top = this.mInfoBorder.Top + 2;
			this.mProductInfo.Height = this.mInfoBorder.Height - 4;
			this.mProductInfo.Width = this.mInfoBorder.Width - 4;
		}
		#region Form controls
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.Button mCancel;
        private System.Windows.Forms.Button mSchedule;
        private System.Windows.Forms.Button mUpdate;
        private System.Windows.Forms.ListView mProductList;
        private System.Windows.Forms.ColumnHeader mEnableHdr;
        private System.Windows.Forms.ColumnHeader mProductHdr;
        private System.Windows.Forms.ColumnHeader mDownloadHdr;
        private System.Windows.Forms.ListViewGroup mAppGroup;
        private System.Windows.Forms.ListViewGroup mExtGroup;
        private System.Windows.Forms.ListView mCategoryList;
        private System.Windows.Forms.ColumnHeader mCategoryHdr;
        private System.Windows.Forms.ListViewGroup mGeneralGroup;
        private System.Windows.Forms.ListViewGroup mCustomGroup;
        private System.Windows.Forms.TextBox mSearch;
        private System.Windows.Forms.Label mSizeLabel;
        private System.Windows.Forms.WebBrowser mProductInfo;
        private System.Windows.Forms.ImageList mImageList;
        private System.Windows.Forms.ImageList mHeaderImageList;
        private System.Windows.Forms.Panel mInfoBorder;
        private System.Windows.Forms.Label mUpdateLabel;
        private System.Windows.Forms.Button mHelp;
        private System.Windows.Forms.ImageList mWideImageList;
		#endregion

		#region Custom Controls
        private void ManagerForm_MouseEnter(object sender, EventArgs e)
        {
        }
		#endregion
		
		#region Event Handlers
        private void ProductList_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            SolidBrush selectBg = null;
            if (e.Item.Selected)
            {
                KnownColor color = KnownColor.ButtonFace;
                if (mProductList.Focused)
                    color = KnownColor.Highlight;
                selectBg = new SolidBrush(Color.FromKnownColor(color));
                e.Graphics.FillRectangle(selectBg, e.Bounds);
                if (selectBg != null) selectBg.Dispose();
            }
            else
            {
                Boolean evenColor = e.ItemIndex % 2 == 0;
                KnownColor color;
                
                if (evenColor)
                    color = KnownColor.Window;
                else
                    color = KnownColor.ButtonFace;
                
                SolidBrush bg = new SolidBrush(Color.FromKnownColor(color));
                e.Graphics.FillRectangle(bg, e.Bounds);
                if (bg != null) bg.Dispose();
            }
        }

        unsafe private void ProductList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
			int buttonMargin = 6;
			int hMargin = 10;
			ProductInfo info = (ProductInfo)e.Item.Tag;
			Point mouseLoc = Cursor.Position;
			Point loc = mProductList.PointToClient(mouseLoc);
			
			if (e.ColumnIndex == (int)ColumnIndex.kEnableColumnIdx)
			{
				// draw the checkbox
				if (info.mHasEnable)
				{
					Point checkBoxLoc = new Point();
					Size checkBoxSize = new Size();
					CheckBoxState cbState;
					
					bool mouseIn = info.mEnableBtnRect.Contains(loc);
					bool mouseDown = mMouseCapture.mIndex == e.Item.Index && mMouseCapture.mEnable == true;
					
					if (mouseDown)
					{
						if (info.mCheckEnable)
						{
							if (mouseIn)
								cbState = CheckBoxState.CheckedPressed;
							else
								cbState = CheckBoxState.CheckedHot;
						}
						else
						{
							if (mouseIn)
								cbState = CheckBoxState.UncheckedPressed;
							else
								cbState = CheckBoxState.UncheckedHot;
						}
					}
					else
					{
						if (info.mCheckEnable)
						{
							if (mouseIn && !mMouseCapture.IsStateSet())
								cbState = CheckBoxState.CheckedHot;
							else
								cbState = CheckBoxState.CheckedNormal;
						}
						else
						{
							if (mouseIn && !mMouseCapture.IsStateSet())
								cbState = CheckBoxState.UncheckedHot;
							else
								cbState = CheckBoxState.UncheckedNormal;
						}
					}
					
					checkBoxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, cbState);
					checkBoxLoc.Y = e.Bounds.Top + (e.Bounds.Height - checkBoxSize.Height) / 2;
					checkBoxLoc.X = checkBoxLoc.Y - e.Bounds.Top;
					CheckBoxRenderer.DrawCheckBox(e.Graphics, checkBoxLoc, cbState);
					
					Rectangle bounds = new Rectangle(checkBoxLoc, checkBoxSize);
					info.mEnableBtnRect = bounds;
				}
			}
			else if (e.ColumnIndex == (int)ColumnIndex.kDownloadColumnIdx)
			{
				// draw the push button
				if (info.mHasDownload)
				{
					TextFormatFlags flags;
					PushButtonState buttonState;
					String text;
					Point imageLoc = new Point();

					bool mouseIn = info.mDownloadBtnRect.Contains(loc);
					bool mouseDown = mMouseCapture.mIndex == e.Item.Index && mMouseCapture.mDownload == true;
					int imageIdx = 0;
					
					// if download is blocked, disable button
					if (info.mSupportFlags == SupportErrorFlags.Success)
					{
						if (mouseDown)
						{
							if (mouseIn)
								buttonState = PushButtonState.Pressed;
							else
								buttonState = PushButtonState.Hot;
						}
						else
						{
							if (mouseIn && !mMouseCapture.IsStateSet())
								buttonState = PushButtonState.Hot;
							else
								buttonState = PushButtonState.Normal;
						}
					}
					else
						buttonState = PushButtonState.Disabled;
					
					if (info.mCheckDownload)
					{
						imageIdx = 1;
						text = kQueuedDownload;
					}
					else
					{
						imageIdx = 0;
						if (info.mIsInstalled)
							text = kUpdateDownload;
						else
							text = kInstallDownload;
					}

					flags = TextFormatFlags.VerticalCenter;
					imageLoc.X = e.Bounds.Right - mImageList.ImageSize.Width - buttonMargin;
					imageLoc.Y = e.Bounds.Top + (e.Bounds.Height - mImageList.ImageSize.Height) / 2;
					ButtonRenderer.DrawButton(e.Graphics, e.Bounds, text, this.Font, flags, false, buttonState);
					mImageList.Draw(e.Graphics, imageLoc.X, imageLoc.Y, imageIdx);
					
					info.mDownloadBtnRect = e.Bounds;
				}
			}
			else if (e.ColumnIndex == (int)ColumnIndex.kProductColumnIdx)
			{
				// draw the text and alignment
				KnownColor color;
				
				if (mProductList.Focused && e.Item.Selected)
					color = KnownColor.HighlightText;
				else
					color = KnownColor.WindowText;
				
				StringFormat format = new StringFormat();
				SolidBrush textFg = new SolidBrush(Color.FromKnownColor(color));
				Size size = e.Bounds.Size;
				Point location = e.Bounds.Location;
				Rectangle rect = new Rectangle(location, size);
				format.FormatFlags = StringFormatFlags.NoWrap;
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				rect.X = rect.X + hMargin;
				RectangleF layoutRect = rect;
				
				e.Graphics.DrawString(e.SubItem.Text, this.Font, textFg, layoutRect, format);
				
				if (info.mIsNew)
				{
					Point imageLoc = new Point();
					SizeF textSize = e.Graphics.MeasureString(e.SubItem.Text, this.Font);
					imageLoc.X = e.Bounds.Left + hMargin + Convert.ToInt32(textSize.Width) + 6;
					imageLoc.Y = e.Bounds.Top + (e.Bounds.Height - mWideImageList.ImageSize.Height) / 2;
					if (imageLoc.X + mWideImageList.ImageSize.Width <= e.Bounds.Right)
						mWideImageList.Draw(e.Graphics, imageLoc.X, imageLoc.Y, 0);
				}
			}
        }

        private void ProductList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			// draw the custom column header
			int imageIdx = e.Header.ImageIndex;
			Point loc = new Point();
			Rectangle bounds = e.Bounds;
			Rectangle imageBounds = e.Bounds;
			
			KnownColor textColor = KnownColor.ControlText;
			TextFormatFlags flags = TextFormatFlags.VerticalCenter;
			
			// compute the text size and extend the background by it
			Rectangle textBounds = e.Bounds;
			Size textMax = textBounds.Size;
			Size textSize = TextRenderer.MeasureText(e.Graphics, e.Header.Text, this.Font, textMax, flags);
			loc.X = bounds.Left;
			loc.Y = bounds.Height / 2;
			bounds.Width = textSize.Width + 4;
			
			// compute the image size
			imageBounds.Width = e.Header.ImageList.ImageSize.Width;
			imageBounds.Height = e.Header.ImageList.ImageSize.Height;
			imageBounds.X = bounds.Right + 1;
			imageBounds.Y = (bounds.Height - imageBounds.Height) / 2;
			
			// the main header is handled by the runtime
			e.DrawBackground();
			
			// draw the original label text
			Color textSystemColor = Color.FromKnownColor(textColor);
			TextRenderer.DrawText(e.Graphics, e.Header.Text, this.Font, loc, textSystemColor, flags);
			
			if (imageIdx >= 0)
				e.Header.ImageList.Draw(e.Graphics, imageBounds.X, imageBounds.Y, imageIdx);
		}

        unsafe private void ProductList_MouseUp(object sender, MouseEventArgs e)
		{
			ProductInfo info = null;
			ListViewHitTestInfo hitTest = null;
			ListViewItem row = null;
			ListViewItem.ListViewSubItem cell = null;
			
			if( e.Button != MouseButtons.Left )
				return;
			
			// clean up button states set by mousedown
			if (!mMouseCapture.IsStateSet())
				return;
			if (mMouseCapture.mIndex >= 0 && mMouseCapture.mIndex < mProductList.Items.Count)
			{
				info = (ProductInfo)mProductList.Items[mMouseCapture.mIndex].Tag;
				if (info != null)
				{
					if (mMouseCapture.mEnable)
						mProductList.Invalidate(info.mEnableBtnRect);
					if (mMouseCapture.mDownload)
						mProductList.Invalidate(info.mDownloadBtnRect);
				}
			}
			
			hitTest = mProductList.HitTest(e.Location);
			if (hitTest != null && hitTest.Item != null && hitTest.SubItem != null)
			{
				row = hitTest.Item;
				cell = hitTest.SubItem;
				info = (ProductInfo)hitTest.Item.Tag;
				if (info == null)
					return;
				
				// check for enable hit
				if (cell.Name == kEnableColumn && info.mHasEnable)
				{
					bool mouseDown = mMouseCapture.mIndex == row.Index && mMouseCapture.mEnable == true;
					bool mouseIn = info.mEnableBtnRect.Contains(e.Location);
					if (mouseDown && mouseIn)
					{
						// toggle the flag
						info.mCheckEnable = !info.mCheckEnable;
						Rectangle r = cell.Bounds;
						// invalidate the row, but leave the background intact
						mProductList.Invalidate(r);
					}
				}
				
				// check for download hit
				if (cell.Name == kDownloadColumn && info.mHasDownload && info.mSupportFlags == SupportErrorFlags.Success)
				{
					bool mouseDown = mMouseCapture.mIndex == row.Index && mMouseCapture.mDownload == true;
					bool mouseIn = info.mDownloadBtnRect.Contains(e.Location);
					if (mouseDown && mouseIn)
					{
						// toggle the flag
						info.mCheckDownload = !info.mCheckDownload;
						Rectangle r = cell.Bounds;
						// invalidate the row, but leave the background intact
						mProductList.Invalidate(r);
						
						// update the info window
						if (info.mCheckDownload)
						{
							mNumDownloads++;
							mDownloadSize += info.mSize;
						}
						else
						{
							mNumDownloads--;
							mDownloadSize -= info.mSize;
						}
						UpdateDownloadText();
					}
				}
			}
			
			mMouseCapture.mIndex = -1;
			mMouseCapture.mEnable = mMouseCapture.mDownload = false;
		}

        unsafe private void ProductList_MouseDown(object sender, MouseEventArgs e)
        {
			ProductInfo info = null;
			ListViewHitTestInfo hitTest = null;
			ListViewItem row = null;
			ListViewItem.ListViewSubItem cell = null;
			
			if( e.Button != MouseButtons.Left )
				return;
			
			hitTest = mProductList.HitTest(e.Location);
			
			ProductState state = new ProductState();
			state.mIndex = -1;
			state.mEnable = false;
			state.mDownload = false;
			
			if (hitTest != null && hitTest.Item != null && hitTest.SubItem != null)
			{
				row = hitTest.Item;
				cell = hitTest.SubItem;
				info = (ProductInfo)hitTest.Item.Tag;
				if (info == null)
					return;
				
				bool enableIn = false;
				bool downloadIn = false;
				
				// check for enable hit
				if (cell.Name == kEnableColumn && info.mHasEnable)
				{
					enableIn = info.mEnableBtnRect.Contains(e.Location);
					if (enableIn)
						mProductList.Invalidate(info.mEnableBtnRect);
				}
				
				// check for download hit
				if (cell.Name == kDownloadColumn && info.mHasDownload && info.mSupportFlags == SupportErrorFlags.Success)
				{
					downloadIn = info.mDownloadBtnRect.Contains(e.Location);
					if (downloadIn)
						mProductList.Invalidate(info.mDownloadBtnRect);
				}
				
				state.mIndex = row.Index;
				state.mEnable = enableIn;
				state.mDownload = downloadIn;
			}
			
			mMouseCapture = state;
        }
        
        private void ProductList_MouseEnter(object sender, EventArgs e)
        {
        }
        
        private void ProductList_MouseLeave(object sender, EventArgs e)
        {
			ProductInfo info = null;
			if (mMouseHover.IsStateSet()
				&& mMouseHover.mIndex >= 0 && mMouseHover.mIndex < mProductList.Items.Count)
			{
				info = (ProductInfo)mProductList.Items[mMouseHover.mIndex].Tag;
				if (info != null)
				{
					if (mMouseHover.mEnable)
						mProductList.Invalidate(info.mEnableBtnRect);
					if (mMouseHover.mDownload)
						mProductList.Invalidate(info.mDownloadBtnRect);
				}
			}
			ManagerForm_MouseEnter(sender, e);
        }
        
        private void ProductList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
			if( mSuppressSearchCategoryInteraction == true )
				return;
				
			mSuppressSearchCategoryInteraction = true;
			UpdateProductInfo();
			mSuppressSearchCategoryInteraction = false;
        }

        private void ProductList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
			mSuppressSearchCategoryInteraction = true;
			ColumnIndex column = (ColumnIndex)e.Column;
			int sortArrow = -1;
			
			if (mCurrentColumn == column)
				mSortAscend = !mSortAscend;
			else
				mSortAscend = true;
			
			sortArrow = mSortAscend ? 0 : 1;
			
			if (mCurrentColumn > ColumnIndex.kInvalidColumnIdx && mCurrentColumn < ColumnIndex.kEndColumnIdx)
				mProductList.Columns[(int)mCurrentColumn].ImageIndex = -1;		// clear previous
			if (column > ColumnIndex.kInvalidColumnIdx && column < ColumnIndex.kEndColumnIdx)
				mProductList.Columns[e.Column].ImageIndex = sortArrow;			// set new
			mCurrentColumn = column;
			
			// sort by the new column and direction
			mProductList.ListViewItemSorter = new ProductListComparer(e.Column, mSortAscend);
			
			mSuppressSearchCategoryInteraction = false;
        }

        private void ProductList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
			int minWidth = 45, downloadWidth = 80;
			
			if (e.ColumnIndex == (int)ColumnIndex.kEnableColumnIdx)
			{
				e.NewWidth = minWidth;
				e.Cancel = true;
			}
			else if (e.ColumnIndex == (int)ColumnIndex.kDownloadColumnIdx)
			{
				e.NewWidth = downloadWidth;
				e.Cancel = true;
			}
        }
        
        private void CategoryList_SelectedIndexChanged(object sender, EventArgs e)
        {
			if( mSuppressSearchCategoryInteraction == true )
				return;
				
			mSuppressSearchCategoryInteraction = true;
			UpdateProducts(true);
			mSuppressSearchCategoryInteraction = false;
		}

		private void CategoryList_MouseEnter(object sender, EventArgs e)
		{
			
		}

		private void CategoryList_MouseLeave(object sender, EventArgs e)
		{
			
		}

		private void SearchEdit_MouseEnter(object sender, EventArgs e)
		{
			
		}

        private void OK_Click(object sender, EventArgs e)
        {
			TransferEnableProducts();
			TransferDownloadProducts();
        }
        
		private void ProductInfo_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			const string kDummyPage = "about:blank";
			
			string url = e.Url.AbsoluteUri;
			
			if (url != kDummyPage)
			{
				e.Cancel = true;
				string scheme = e.Url.Scheme;
				if (scheme == Uri.UriSchemeHttp || scheme == Uri.UriSchemeHttps || scheme == Uri.UriSchemeMailto)
					Process.Start(e.Url.AbsoluteUri);
			}
			else if (mFirstBlankNav)
			{
				mFirstBlankNav = false;
				e.Cancel = true;		// skip the initial navigate
			}
		}
		#endregion
	}
}
