/*
 * Holds the data for each product row and the choice made on one row. ProductInfo carries a
 * product's identity, its display name, its flags, its size, its support result and the rectangles
 * of its enable and download buttons. ProductState names a row index and which of its two actions
 * is chosen.
 */
using System;
using System.Drawing;

namespace SoftwareUpdate
{
    public class ProductInfo
    {
        public Guid mId;
        public string mName;
        public bool mIsApp;
        public bool mHasEnable;
        public bool mHasDownload;
        public bool mCheckEnable;
        public bool mCheckDownload;
        public bool mIsInstalled;
        public bool mIsNew;
        public int mSize;
        public SupportErrorFlags mSupportFlags;
        /// <summary>
        /// These rectangles are public fields that nothing here assigns, so they stay empty until
        /// another part of the program sets them.
        /// </summary>
        public System.Drawing.Rectangle mEnableBtnRect;
        public System.Drawing.Rectangle mDownloadBtnRect;

        public unsafe ProductInfo(Guid* id, string name, bool isApp,
            bool hasEnable, bool hasDownload, bool checkEnable,
            bool checkDownload, bool isInstalled,
            SupportErrorFlags supportFlags, bool isNew, int size)
        {
            mId = *id;
            mName = name;
            mIsApp = isApp;
            mHasEnable = hasEnable;
            mHasDownload = hasDownload;
            mCheckEnable = checkEnable;
            mCheckDownload = checkDownload;
            mIsInstalled = isInstalled;
            mIsNew = isNew;
            mSize = size;
            mSupportFlags = supportFlags;
        }

        /// <summary>
        /// Short form for a product with only an id and a name: it can be enabled and downloaded,
        /// enable starts checked and download unchecked, it is not installed, and its support
        /// result is Success.
        /// </summary>
        public unsafe ProductInfo(Guid* id, string name)
        {
            mId = *id;
            mName = name;
            mIsApp = false;
            mHasEnable = true;
            mHasDownload = true;
            mCheckEnable = true;
            mCheckDownload = false;
            mIsInstalled = false;
            mIsNew = false;
            mSize = 0;
            mSupportFlags = SupportErrorFlags.Success;
        }

        public override string ToString()
        {
            return mId.ToString();
        }

        public override bool Equals(Object obj)
        {
            // Only two objects of the exact same type can match, so a subclass object never equals
            // a ProductInfo.
            if (obj == null || GetType() != obj.GetType())
                return false;
            ProductInfo info= obj as ProductInfo;
            // Equality uses the id alone, so two entries with the same Guid but different names or
            // flags count as equal.
            return mId.Equals(info.mId);
        }
    }

    public struct ProductState
    {
        public int mIndex;
        public bool mEnable;
        public bool mDownload;

        public ProductState(int index, bool enable, bool download)
        {
            mIndex = index;
            mEnable = enable;
            mDownload = download;
        }

        public bool IsStateSet()
        {
            // A negative index means no row is chosen. Example: ProductState(-1, true, true) is
            // not set, and ProductState(0, false, false) is not set either.
            return mIndex >= 0 && (mEnable || mDownload);
        }

        public bool IsEnableSet(int index)
        {
            // Example: for ProductState(2, true, false), IsEnableSet(2) is true, IsDownloadSet(2)
            // is false and IsEnableSet(3) is false.
            return mIndex == index && mEnable;
        }

        public bool IsDownloadSet(int index)
        {
            return mIndex == index && mDownload;
        }
    }
}
