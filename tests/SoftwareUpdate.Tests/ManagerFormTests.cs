/*
 * xUnit tests that drive ManagerForm against a stub host, which reads a temporary catalog file.
 * xUnit creates a new instance for each test, so each test gets its own four-product catalog file.
 * Dispose closes the last form that Open created and deletes the file. Private controls and
 * handlers are reached by reflection through Field and Call, the rest through the form's Testing_
 * methods. The assembly-level attribute runs the tests one at a time, since one of them redirects
 * the process-wide Console.Out.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ManagedUtilities;
using SoftwareUpdate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class ManagerFormTests : IDisposable
{
    /// <summary>
    /// Photo Studio (1048576 bytes) has HTML as its info text. Movie Maker (524288 bytes) is marked
    /// new. Sound Recorder has a nonzero support value. RAW Import is the only non-app, has a
    /// checked enable box and, lacking a size attribute, a size of 0.
    /// </summary>
    const string kCatalog = @"<products checked=""1796817600"">
  <product id=""00000000-0000-0000-0000-000000000001"" name=""Photo Studio"" app=""true"" download=""true"" installed=""true"" size=""1048576"">&lt;p&gt;Photo&lt;/p&gt;</product>
  <product id=""00000000-0000-0000-0000-000000000002"" name=""Movie Maker"" app=""true"" download=""true"" new=""true"" size=""524288"" />
  <product id=""00000000-0000-0000-0000-000000000003"" name=""Sound Recorder"" app=""true"" download=""true"" size=""1024"" support=""1"" />
  <product id=""00000000-0000-0000-0000-000000000004"" name=""RAW Import"" enable=""true"" checkEnable=""true"" download=""true"" installed=""true"" />
</products>";

    /// <summary>
    /// GetTempFileName creates an empty file, which the constructor then fills with the catalog.
    /// </summary>
    private string mCatalogPath = Path.GetTempFileName();
    private ManagerForm mForm;

    public ManagerFormTests()
    {
        File.WriteAllText(mCatalogPath, kCatalog);
    }

    /// <summary>
    /// Only the form held in mForm is closed here. Tests that open a second form dispose the first
    /// one themselves.
    /// </summary>
    public void Dispose()
    {
        if (mForm != null)
            mForm.Dispose();
        File.Delete(mCatalogPath);
    }

    /// <summary>
    /// The form keeps the host pointer, so callers pass the address of a local that outlives every
    /// check on the form. 1033 is the LCID the form loads its strings for, and DoEvents lets queued
    /// window messages run before any assertion.
    /// </summary>
    private ManagerForm Open(ManagerInterface* host, bool allowSettings = true)
    {
        mForm = new ManagerForm(host, 1033, allowSettings);
        mForm.Show();
        Application.DoEvents();
        return mForm;
    }

    private static T Field<T>(ManagerForm form, string name)
    {
        // GetField returns null for an unknown name, so a misspelled field fails here with a
        // NullReferenceException.
        return (T)typeof(ManagerForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    private static void Call(ManagerForm form, string handler, EventArgs e)
    {
        // The handler is invoked with the form as sender and the given event arguments.
        typeof(ManagerForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, e });
    }

    // presses and releases the left button at the middle of a row's enable box or download button
    private static void Click(ManagerForm form, string name, bool enable)
    {
        ListView list = Field<ListView>(form, "mProductList");
        // Refresh repaints the list synchronously before the row's button rectangle is read.
        list.Refresh();
        ProductInfo info = (ProductInfo)list.Items[form.Testing_GetRowIndex(name)].Tag;
        Rectangle r = enable ? info.mEnableBtnRect : info.mDownloadBtnRect;
        // The click point is the rectangle's centre; for example, X 100 and width 16 give 108.
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
        Call(form, "ProductList_MouseDown", e);
        Call(form, "ProductList_MouseUp", e);
    }

    private static string[] Names(ManagerForm form)
    {
        // Names are collected in displayed row order, so the assertions also check sorting.
        string[] names = new string[form.Testing_GetNumberDisplayedProducts()];
        for (int i = 0; i < names.Length; i++)
            names[i] = form.Testing_GetProductName(i);
        return names;
    }

    [Fact]
    public void OpenListsTheHostsProductsWithTheirBoxesAndButtons()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);

        Assert.Equal("Software Update", form.Text);
        Assert.Equal(new[] { "Photo Studio", "Movie Maker", "Sound Recorder", "RAW Import" }, Names(form));
        // Rows are found by a leading part of the product name, and an unknown name gives -1.
        int photo = form.Testing_GetRowIndex("Photo"), raw = form.Testing_GetRowIndex("RAW");
        Assert.False(form.Testing_HasEnableCheckBox(photo));
        // Photo Studio has no enable box, so setting its state is refused.
        Assert.False(form.Testing_SetEnableState(photo, true));
        Assert.True(form.Testing_HasEnableCheckBox(raw));
        Assert.True(form.Testing_GetEnableState(raw));
        Assert.True(form.Testing_HasDownloadButton(photo));
        Assert.True(form.Testing_SetDownloadState(photo, true));
        Assert.True(form.Testing_GetDownloadState(photo));
        Assert.Equal(-1, form.Testing_GetRowIndex("Nothing"));
        Assert.Equal("Product", Field<ListView>(form, "mProductList").Columns[1].Text);
        // No product starts checked for download, so the size line is empty.
        Assert.Equal("", Field<Label>(form, "mSizeLabel").Text);
        Assert.StartsWith("Last checked for updates: ", Field<Label>(form, "mUpdateLabel").Text);
    }

    [Fact]
    public void ResourceStringLoaderGivesTheStringForAnLcid()
    {
        // Both the static and the instance form of the loader are checked against two different
        // LCIDs.
        Assert.Equal("Applications", ResourceStringLoader.LoadString(1033, "SoftwareUpdate.Strings", "kAppGroup"));
        Assert.Equal("Queued", new ResourceStringLoader(2057, "SoftwareUpdate.Strings").LoadString("kQueuedDownload"));
    }

    [Fact]
    public void CategoryAndSearchFilterTheRowsAndKeepTheChoices()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);
        ListView categories = Field<ListView>(form, "mCategoryList");
        TextBox search = Field<TextBox>(form, "mSearch");

        search.Text = "o";
        // Selecting the second category, the non-app group, clears the search text and leaves only
        // RAW Import.
        categories.Items[1].Selected = true;
        Assert.Equal("", search.Text);
        Assert.Equal(new[] { "RAW Import" }, Names(form));
        // This unchecks RAW's enable box, which must survive the later rebuilds.
        form.Testing_SetEnableState(0, false);

        categories.Items[0].Selected = true;
        Assert.Equal(new[] { "Photo Studio", "Movie Maker", "Sound Recorder" }, Names(form));

        // Typing clears the category selection, and the match ignores case.
        search.Text = "MAKER";
        Assert.Empty(categories.SelectedItems);
        Assert.Equal(new[] { "Movie Maker" }, Names(form));
        search.Text = "zzz";
        Assert.Empty(Names(form));
        search.Text = "";
        Assert.Equal(4, form.Testing_GetNumberDisplayedProducts());
        // After all the rebuilds, RAW's box is still unchecked, so the choice lives in the cache
        // and not in the rows.
        Assert.False(form.Testing_GetEnableState(form.Testing_GetRowIndex("RAW")));
    }

    [Fact]
    public void ColumnClickSortsAndASecondClickReverses()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);
        ListView list = Field<ListView>(form, "mProductList");

        // Column 1 is the product name: the first click sorts ascending with image 0, a second
        // click sorts descending with image 1.
        Call(form, "ProductList_ColumnClick", new ColumnClickEventArgs(1));
        Assert.Equal(new[] { "Movie Maker", "Photo Studio", "RAW Import", "Sound Recorder" }, Names(form));
        Assert.Equal(0, list.Columns[1].ImageIndex);

        Call(form, "ProductList_ColumnClick", new ColumnClickEventArgs(1));
        Assert.Equal(new[] { "Sound Recorder", "RAW Import", "Photo Studio", "Movie Maker" }, Names(form));
        Assert.Equal(1, list.Columns[1].ImageIndex);

        form.Testing_SetDownloadState(form.Testing_GetRowIndex("Sound"), true);
        form.Testing_SetDownloadState(form.Testing_GetRowIndex("Photo"), true);
        // Sorting by column 2 puts the two products checked for download ahead of the unchecked
        // ones and removes the name column's sort image.
        Call(form, "ProductList_ColumnClick", new ColumnClickEventArgs(2));
        Assert.Equal(new[] { "Photo Studio", "Sound Recorder", "Movie Maker", "RAW Import" }, Names(form));
        Assert.Equal(-1, list.Columns[1].ImageIndex);
    }

    [Fact]
    public void ClickingTheBoxAndTheButtonsTogglesThemAndCountsTheDownloads()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);
        Label size = Field<Label>(form, "mSizeLabel");

        // Clicking RAW's checked enable box unchecks it.
        Click(form, "RAW", true);
        Assert.False(form.Testing_GetEnableState(form.Testing_GetRowIndex("RAW")));

        Click(form, "Photo", false);
        Assert.True(form.Testing_GetDownloadState(form.Testing_GetRowIndex("Photo")));
        // 1048576 bytes over 1024 gives 1024.0 KB.
        Assert.Equal(String.Format("1 update selected for download ({0:0.0} KB)", 1024.0), size.Text);
        Click(form, "Movie", false);
        // 1048576 plus 524288 is 1572864 bytes, which is 1.5 MB.
        Assert.Equal(String.Format("2 updates selected for download ({0:0.0} MB)", 1.5), size.Text);
        Click(form, "Photo", false);
        Assert.False(form.Testing_GetDownloadState(form.Testing_GetRowIndex("Photo")));
        // Unchecking Photo leaves 524288 bytes, which is 512.0 KB.
        Assert.Equal(String.Format("1 update selected for download ({0:0.0} KB)", 512.0), size.Text);
    }

    [Fact]
    public void ABlockedProductsButtonIgnoresTheClick()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);

        // Sound Recorder's nonzero support value blocks its button, so the click changes neither
        // the state nor the size line.
        Click(form, "Sound", false);
        Assert.False(form.Testing_GetDownloadState(form.Testing_GetRowIndex("Sound")));
        Assert.Equal("", Field<Label>(form, "mSizeLabel").Text);
    }

    [Fact]
    public void OkHandsTheChoicesToTheHostAndCancelHandsNothing()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);
        form.Testing_SetEnableState(form.Testing_GetRowIndex("RAW"), false);
        form.Testing_SetDownloadState(form.Testing_GetRowIndex("Movie"), true);
        // Cancel must send nothing, so the host's record for RAW (index 3 in catalog order) keeps
        // its checked enable state.
        Field<Button>(form, "mCancel").PerformClick();
        ProductRecord product;
        host.GetProduct(3, &product);
        Assert.True(product.mCheckEnable);

        form.Dispose();
        form = Open(&host);
        form.Testing_SetEnableState(form.Testing_GetRowIndex("RAW"), false);
        form.Testing_SetDownloadState(form.Testing_GetRowIndex("Photo"), true);
        form.Testing_SetDownloadState(form.Testing_GetRowIndex("Movie"), true);
        // OK sends RAW's unchecked state and queues Photo and Movie. Sound Recorder (index 2) was
        // never selected, so it stays unqueued.
        Field<Button>(form, "mOK").PerformClick();
        host.GetProduct(3, &product);
        Assert.False(product.mCheckEnable);
        host.GetProduct(0, &product);
        Assert.True(product.mCheckDownload);
        host.GetProduct(1, &product);
        Assert.True(product.mCheckDownload);
        host.GetProduct(2, &product);
        Assert.False(product.mCheckDownload);
    }

    [Fact]
    public void UpdateChecksAgainAndRefreshesTheListAndTheLastCheckLine()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);
        // The catalog is rewritten with a fifth product before Update, so the stub's reload has to
        // pick it up.
        File.WriteAllText(mCatalogPath, kCatalog.Replace("</products>",
            @"<product id=""00000000-0000-0000-0000-000000000005"" name=""Color Filters"" enable=""true"" /></products>"));

        Field<Button>(form, "mUpdate").PerformClick();
        Assert.Equal(5, form.Testing_GetNumberDisplayedProducts());
        // The stub stamps the check time at the moment of the click, so it must be less than a
        // minute old.
        Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - host.GetLastCheckTime() < 60);
        Assert.Equal(String.Format("Last checked for updates: {0:g}", ConvertUtil.FromTime64Secs(host.GetLastCheckTime())),
            Field<Label>(form, "mUpdateLabel").Text);
    }

    [Fact]
    public void InfoPaneShowsTheSelectionAndCancelsNavigationBesideTheFirstBlankPage()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        ManagerForm form = Open(&host);
        // Selecting the first row loads Photo Studio's HTML into the info pane.
        Field<ListView>(form, "mProductList").Items[0].Selected = true;

        WebBrowserNavigatingEventArgs blank = new WebBrowserNavigatingEventArgs(new Uri("about:blank"), "");
        Call(form, "ProductInfo_Navigating", blank);
        // With the page already loaded, a blank navigation is expected to be cancelled, a repeated
        // one allowed, and a file URI cancelled.
        Assert.True(blank.Cancel);
        blank = new WebBrowserNavigatingEventArgs(new Uri("about:blank"), "");
        Call(form, "ProductInfo_Navigating", blank);
        Assert.False(blank.Cancel);
        WebBrowserNavigatingEventArgs file = new WebBrowserNavigatingEventArgs(new Uri("file:///tmp/page.html"), "");
        Call(form, "ProductInfo_Navigating", file);
        Assert.True(file.Cancel);
    }

    [Fact]
    public void ScheduleAndHelpReachTheHostAndScheduleNeedsSettings()
    {
        ManagerInterface host = new ManagerInterface(mCatalogPath);
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // The stub prints to Console.Out. The finally block restores it even if a click throws, so
        // later tests are not left redirected.
        Console.SetOut(output);
        try
        {
            ManagerForm form = Open(&host);
            Field<Button>(form, "mSchedule").PerformClick();
            Field<Button>(form, "mHelp").PerformClick();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("schedule dialog" + Environment.NewLine + "help" + Environment.NewLine, output.ToString());
        // Open replaces mForm, so this form is closed before the second one is opened without the
        // settings permission.
        mForm.Dispose();
        Assert.False(Field<Button>(Open(&host, false), "mSchedule").Enabled);
    }

    [Fact]
    public void ConvertUtilConvertsGuidsStringsAndTimes()
    {
        Guid guid = new Guid("0a1b2c3d-4e5f-6071-8293-a4b5c6d7e8f9");
        // A Guid's memory is read as a _GUID and must convert back to the same value.
        Assert.Equal(guid, ConvertUtil.FromGUID((_GUID*)&guid));

        std.wstring native = new std.wstring();
        ConvertUtil.MarshalString("Software Update", &native);
        Assert.Equal("Software Update", native.ToString());
        // An empty string must round-trip as well, with a size of 0.
        ConvertUtil.MarshalString("", &native);
        Assert.Equal("", native.ToString());

        // The seconds value is taken as UTC and returned in local time.
        Assert.Equal(new DateTime(2026, 12, 9, 12, 0, 0, DateTimeKind.Utc).ToLocalTime(), ConvertUtil.FromTime64Secs(1796817600));
    }
}
