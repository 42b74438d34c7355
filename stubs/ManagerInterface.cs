// Stand-in for the native Software Update host, which owns the products, the
// update checks and the downloads. It reads its products from a catalog file
// (see products.xml) and prints each choice the dialog hands it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using std;

namespace SoftwareUpdate
{
    public unsafe struct ProductRecord
    {
        public _GUID mId;
        public char* mName;
        public bool mIsApp;
        public bool mHasEnable;
        public bool mHasDownload;
        public bool mCheckEnable;
        public bool mCheckDownload;
        public bool mIsInstalled;
        public bool mIsNew;
        public SupportErrorFlags mSupportFlags;
        public int mSize;
    }

    public unsafe struct ManagerInterface
    {
        private IntPtr mState;

        public ManagerInterface(string catalogPath)
        {
            HostState state = new HostState();
            state.mCatalogPath = catalogPath;
            state.Load();
            mState = GCHandle.ToIntPtr(GCHandle.Alloc(state));
        }

        private HostState State
        {
            get { return (HostState)GCHandle.FromIntPtr(mState).Target; }
        }

        public int GetProductCount()
        {
            return State.mProducts.Count;
        }

        public void GetProduct(int index, ProductRecord* product)
        {
            *product = State.mProducts[index].mRecord;
        }

        public char* GetProductInfo(wstring* id)
        {
            return (char*)State.Find(id).mInfo.ToPointer();
        }

        public Int64 GetLastCheckTime()
        {
            return State.mLastCheck;
        }

        public void CheckForUpdates()
        {
            State.Load();
            State.mLastCheck = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public void SetEnable(wstring* id, bool enable)
        {
            HostProduct product = State.Find(id);
            product.mRecord.mCheckEnable = enable;
            Console.WriteLine("enable {0}: {1}", product.mName, enable ? "on" : "off");
        }

        public void QueueDownload(wstring* id)
        {
            HostProduct product = State.Find(id);
            product.mRecord.mCheckDownload = true;
            Console.WriteLine("download {0}", product.mName);
        }

        public void ShowSchedule()
        {
            Console.WriteLine("schedule dialog");
        }

        public void ShowHelp()
        {
            Console.WriteLine("help");
        }

        private class HostProduct
        {
            public ProductRecord mRecord;
            public Guid mId;
            public string mName;
            public IntPtr mInfo;
        }

        private class HostState
        {
            public string mCatalogPath;
            public Int64 mLastCheck;
            public List<HostProduct> mProducts = new List<HostProduct>();

            public HostProduct Find(wstring* id)
            {
                Guid guid = new Guid(id->ToString());
                return mProducts.Find(p => p.mId == guid);
            }

            public void Load()
            {
                foreach (HostProduct product in mProducts)
                {
                    Marshal.FreeHGlobal(new IntPtr(product.mRecord.mName));
                    Marshal.FreeHGlobal(product.mInfo);
                }
                mProducts.Clear();

                XmlDocument catalog = new XmlDocument();
                catalog.Load(mCatalogPath);
                mLastCheck = Number(catalog.DocumentElement, "checked");
                foreach (XmlElement item in catalog.DocumentElement.GetElementsByTagName("product"))
                {
                    HostProduct product = new HostProduct();
                    Guid id = new Guid(item.GetAttribute("id"));
                    product.mId = id;
                    product.mRecord.mId = *(_GUID*)&id;
                    product.mName = item.GetAttribute("name");
                    product.mRecord.mName = (char*)Marshal.StringToHGlobalUni(product.mName).ToPointer();
                    product.mRecord.mIsApp = item.GetAttribute("app") == "true";
                    product.mRecord.mHasEnable = item.GetAttribute("enable") == "true";
                    product.mRecord.mHasDownload = item.GetAttribute("download") == "true";
                    product.mRecord.mCheckEnable = item.GetAttribute("checkEnable") == "true";
                    product.mRecord.mCheckDownload = item.GetAttribute("checkDownload") == "true";
                    product.mRecord.mIsInstalled = item.GetAttribute("installed") == "true";
                    product.mRecord.mIsNew = item.GetAttribute("new") == "true";
                    product.mRecord.mSupportFlags = (SupportErrorFlags)Number(item, "support");
                    product.mRecord.mSize = (int)Number(item, "size");
                    product.mInfo = Marshal.StringToHGlobalUni(item.InnerText);
                    mProducts.Add(product);
                }
            }

            private static Int64 Number(XmlElement element, string name)
            {
                string value = element.GetAttribute(name);
                return value.Length == 0 ? 0 : Int64.Parse(value);
            }
        }
    }
}
