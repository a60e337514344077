/*
 * Loads a product catalogue from a local file or a cached download, keeps it in memory and answers
 * the kiosk's category, product and filter queries against it. The constructor either parses the
 * cache at once or starts a download thread. StartDownload saves the text to the cache and then
 * calls LoadProducts, which parses caret-separated rows, picks spotlight products and restarts a
 * timer. Each OnTick either starts a new download when the cache is over a day old or fetches
 * missing or stale product images, raising OnDownloaded when any were fetched. Search words and
 * filters are shared state: SubCount, GetCategories, GetSubCategories, GetProducts and GetFilters
 * keep only products that pass both, and FilterOrders supplies the per-subcategory filter order
 * read from Filters.xml.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Teltevex.Client;
using Teltevex.Client.User;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Teltevex.Client.GUI.ThreadSafe;

namespace Teltevex.KioskLibrary.Data {
    /// <summary>
    /// Products load in the constructor and also on download threads, and OnTick runs as a
    /// thread-pool timer callback, so OnDownloaded is raised on whichever thread did the work
    /// rather than on the caller's thread.
    /// </summary>
    public class ProductDatabase  {
        /// <summary>
        /// Raised after every LoadProducts and after an image pass that fetched at least one image.
        /// A load done inside the constructor raises it before any handler could have been
        /// attached.
        /// </summary>
        public event VEmpty OnDownloaded;
        private List<Product> MyProducts = new List<Product>();
        private List<Product> MySpotlights = new List<Product>();

        /// <summary>
        /// Active filters keyed by filter name, each holding the values passed to AddFilter;
        /// Product.InFilter decides how they match.
        /// </summary>
        private Dictionary<string,object[]>    MyFilters    = new Dictionary<string,object[]>();
        /// <summary>
        /// Lower-cased search words from AddSearch; null means no search, and Reset clears it.
        /// </summary>
        private string[]                       SearchWords       = null;
        private System.Threading.Timer         MyTimer           = null;
        /// <summary>
        /// Set for the length of an image pass, so a timer tick arriving meanwhile returns at once.
        /// </summary>
        private bool                           MyBusy            = false;
        private bool                           MyDownloading     = false;
        private List<Product>                  MyCompare         = new List<Product>();
        /// <summary>
        /// Shared by all instances and seeded from the current millisecond, so the filler
        /// spotlights usually differ between runs.
        /// </summary>
        private static Random                  Rnd               = new Random(DateTime.Now.Millisecond);
        private string                         MyType            = "xml";
        /// <summary>
        /// One snapshot of MyFilters per AddFilter call, newest last, used by UndoHistory to step
        /// back.
        /// </summary>
        private List<Dictionary<string,object[]>> MyHistory = new List<Dictionary<string,object[]>>();

        public bool Downloading {
            get { return MyDownloading; }
            set { MyDownloading = value; }
        }
        
        /// <summary>
        /// A file Uri, or a cache written less than a day ago, is parsed here on the calling
        /// thread. Otherwise a new thread downloads and parses the catalogue, so Count stays zero
        /// until that thread finishes.
        /// </summary>
        public ProductDatabase(Uri NewUrl, string NewType) {
            Console.WriteLine("Get Database " + NewUrl);
            MyType = NewType;
	        MyUrl  = NewUrl;
	        if (NewUrl.IsFile == true) {
		        MyDownloading = false;
		        LoadProducts();
	        }else{
		        Console.WriteLine("Cache " + CacheName);
		        string SaveFile = CacheName;
		        if (File.Exists(SaveFile) == true) {
			        // A cache at least a day old falls through to the download; OnTick uses the
			        // same one-day age to trigger a refresh.
			        if ((DateTime.Now - new FileInfo(SaveFile).LastWriteTime).TotalDays < 1.0) {
				        // No Need to redownload file.
				        MyDownloading = false;
				        LoadProducts();
				        return;
			        }
		        }

		        // We need to download a new copy of the file.
		        new Thread(new ThreadStart(StartDownload)).Start();
	        }
        }

        private Uri MyUrl;
        public Uri Url {
            get { return MyUrl; }
	        set { MyUrl = value; }
        }

        /// <summary>
        /// Local file Uris are read in place. For remote ones the name is built from the host with
        /// dots removed (empty for loopback) and the last path part with '?' and the extension
        /// stripped, and then the extension is added back. For example, host a.b.c and file
        /// list.csv give ProductCache\Products_abc_list.csv under the content folder, and a file
        /// with no extension gets .xml.
        /// </summary>
        private string CacheName {
            get {
                if (this.Url.IsFile == true) {
                    return this.Url.LocalPath;
                } else {
                    string Dom = "";
                    if (Url.IsLoopback == false) {
                        Dom = Url.Host;
                    }
                    string Ext = Path.GetExtension(Url.ToString());
                    if (String.IsNullOrEmpty(Ext) == true) {
                        Ext = ".xml";
                    }
                    return AppSettings.ContentFolder + "ProductCache\\Products_" + Dom.Replace(".", "") + "_" + Path.GetFileName(MyUrl.ToString()).Replace("?", "").Replace(Ext, "") + Ext;
                }
            }
        }

        /// <summary>
        /// Images sit in an Images folder beside a local catalogue file. For remote catalogues they
        /// go in a per-host folder under the content folder (dots removed, empty name for
        /// loopback), so catalogues from different hosts keep separate image sets.
        /// </summary>
        public string ImageDir {
            get {
                if (this.Url.IsFile == true) {
                    return Path.GetDirectoryName(this.Url.LocalPath) + "\\Images\\";
                } else {
                    string Dom = "";
                    if (Url.IsLoopback == false) {
                        Dom = Url.Host;
                    }
                    return AppSettings.ContentFolder + "Images\\" + Dom.Replace(".", "") + "\\";
                }
            }
        }

        /// <summary>
        /// Runs on its own thread. A failed download is logged and LoadProducts still runs, so an
        /// older cache, if present, is parsed again and the timer is restarted either way.
        /// </summary>
        private void StartDownload() {
	        Console.WriteLine("Download " + CacheName);
            try {
                // The cache folder is created before saving, since CacheName points inside it.
                if (Directory.Exists(AppSettings.ContentFolder + "ProductCache") == false) {
                    Directory.CreateDirectory(AppSettings.ContentFolder + "ProductCache");
                }
                string Text = Tools.DownloadText(Url.ToString(), false);
                Tools.Save(CacheName, Text);
            }catch(Exception e) {
                Errors.AddError("Download Products", e.Message, true);
            }
            LoadProducts();
        }

        /// <summary>
        /// Counts '^' separators; a row has one field more than this, so 'a^b^c' gives 2 and three
        /// fields.
        /// </summary>
        private static int CountFields(string Value) {
            int Count = 0;
            for (int i=0; i<Value.Length; i++) {
                if (Value[i] == '^') { Count++; }
            }
            return Count;
        }

        /// <summary>
        /// Parses the cache as '^'-separated text. The first trimmed line longer than ten
        /// characters that holds a separator is the header of field names, and each later such line
        /// becomes a Product numbered by its data row, counting from one. Rows that throw are
        /// logged and skipped, and products in category Misc are dropped.
        /// </summary>
        private void LoadProducts() {
            // The catalogue is read into a new list and swapped in whole, so pages reading the
            // products meanwhile never see it half loaded.
            List<Product> Products = new List<Product>();
            Console.WriteLine("Load Products");
            string Data = "";
            try {
                // A missing or unreadable cache leaves Data empty; the loop then reads one empty
                // line and ends with no products.
                Data = Tools.Load(CacheName);
            }catch{}

	        string[] Names = null;
	        string SubLine = null;
	        int LinePos = 0;
	        int LineEnd = 0;
	        bool GotLine = false;
	        int Count = 0;
	        do {
		        LineEnd = Data.IndexOf('\n',LinePos);
		        if (LineEnd == -1) { LineEnd = Data.Length; }
		        SubLine = Data.Substring(LinePos, LineEnd - LinePos);
		        // LinePos jumps past the newline; the loop ends once it passes the end of the
		        // data.
		        LinePos = LineEnd+1;
		        if (GotLine == true) {
			        // Get the greater part of the line if all of it did not fit.
			        int FieldCount = CountFields(SubLine)+1;
			        // A field value holding a newline splits a row, so following lines are joined
			        // on, without the newline, until the row has as many fields as the header or
			        // the data runs out. For example, with a five-name header a line 'a^b^c' has
			        // three fields, so the next line 'd^e' is appended to give 'a^b^cd^e' with
			        // four fields, and joining goes on.
			        while (FieldCount<Names.Length && LinePos<Data.Length) {
				        LineEnd = Data.IndexOf('\n',LinePos);
				        if (LineEnd == -1) { LineEnd = Data.Length; }
				        SubLine += Data.Substring(LinePos, LineEnd - LinePos);
				        LinePos = LineEnd+1;
				        FieldCount = CountFields(SubLine)+1;
			        }
		        }
		        SubLine = SubLine.Trim();
		        // Lines of ten characters or fewer after trimming are skipped, as are those
		        // without a '^', so blank and stray short lines never become the header.
		        if (SubLine.Length > 10) {
			        string[] Fields = SubLine.Trim().Split('^');
			        if (Fields.Length > 1) {
				        if (GotLine == false) {
					        Names = Fields;
					        GotLine = true;
				        }else{
					        // Count rises before the try, so a row that fails still uses up its
					        // number, and later products keep their row position as their number.
					        Count++;
					        try {
						        Product p = new Product(Count, Names,Fields);
						        if (p.Category != "Misc") {
							        Products.Add(p);
						        }
					        } catch (Exception e) {
						        Errors.AddError("Add Product", "Unable to add product " + Count + ".\r\n" + e.Message, true);
					        }
				        }
			        }
		        }
	        }while(LinePos<Data.Length);
            MyProducts = Products;

            // Spotlights are rebuilt from the flags set in the newly parsed products.
            MySpotlights.Clear();
            int Spotlights = 0;
            for (int i = 0; i < MyProducts.Count; i++) {
                if (MyProducts[i].Spotlight == true) {
                    Spotlights++;
                    MySpotlights.Add(MyProducts[i]);
                }
            }
            // At least five spotlights are wanted, but never more than half the catalogue. With 7
            // products MinSpots is 3, and with 0 or 1 it is 0, so the random fill is skipped.
            // Capping at half means fewer flagged than MinSpots always leaves unflagged products
            // for the loop to find.
            int MinSpots = 5;
            if (MinSpots > MyProducts.Count / 2) { MinSpots = MyProducts.Count / 2; }
            if (Spotlights < MinSpots) {
                int Random = 0;
                do {
                    // Random picks repeat until an unflagged product turns up. The flag is set on
                    // the product itself, so it stays a spotlight for this loaded list.
                    Random = Rnd.Next(MyProducts.Count);
                    if (MyProducts[Random].Spotlight == false) {
                        MyProducts[Random].Spotlight = true;
                        MySpotlights.Add(MyProducts[Random]);
                        Spotlights++;
                    }
                } while (Spotlights < MinSpots);
            }
            // The timer first fires after one second and then every six minutes; each tick either
            // starts a catalogue refresh or walks the images. Each load replaces the timer before.
            if (MyTimer != null) { MyTimer.Dispose(); }
            MyTimer = new System.Threading.Timer(OnTick, null, 1000, 6*60*1000);
            if (OnDownloaded != null) { OnDownloaded(); }
        }
        /// <summary>
        /// Writes one filter element per category and subcategory pair, listing the names from
        /// GetFilters in their final order, in the category and order attribute layout that
        /// FilterOrders.LoadFilters reads. The output follows the current search and filters, since
        /// all three query methods apply them.
        /// </summary>
        private void SaveFilters() {
            StringBuilder XML = new StringBuilder();
            List<Category> Cats = GetCategories();
            XML.Append("<filters>\r\n");
            for (int i=0; i<Cats.Count; i++) {
                List<Category> SubCats = GetSubCategories(Cats[i].Name);
                for (int j=0; j<SubCats.Count; j++) {
                    List<Filter> Filters = GetFilters(Cats[i].Name, SubCats[j].Name);
                    XML.Append("\t<filter category=\"" + Cats[i].Name + ":" + SubCats[j].Name + "\" order=\"");
                    for (int k=0; k<Filters.Count; k++) {
                        if (k > 0) { XML.Append(","); }
                        XML.Append(Filters[k].Name);
                    }
                    XML.Append("\" />\r\n");
                }
            }
            XML.Append("</filters>\r\n");
            Tools.Save("C:\\Users\\Operator\\Desktop\\NewFilters.xml", XML.ToString());
        }

        public bool Busy {
            get { return MyBusy; }
            set { MyBusy = value; }
        }
        /// <summary>
        /// Runs on a timer thread. A stale cache starts a download and ends the tick. Otherwise
        /// every product image that is missing or over thirty days old is fetched, one request at a
        /// time.
        /// </summary>
        private void OnTick(Object State) {
            if (this.Busy == true) {
                return;
            }
            this.Busy = true;
            Console.WriteLine("Download Products");
            string SaveFile = CacheName;
            if (File.Exists(SaveFile) == true) {
                // Only a cache older than a day triggers this; if the cache file is missing, the
                // tick goes on to images. The new download's LoadProducts replaces this timer.
                if ((DateTime.Now - new FileInfo(SaveFile).LastWriteTime).TotalDays > 1.0) {
                    // We need to download a new copy of the file.
		            new Thread(new ThreadStart(StartDownload)).Start();
		            this.Busy = false;
		            return;
		        }
	        }
            if (Directory.Exists(this.ImageDir) == false) {
                Directory.CreateDirectory(this.ImageDir);
            }
	        Console.WriteLine("Download Images");

	        int i=0;
	        bool Fetched = false;
	        // MyProducts is read afresh each time round, so if a reload replaces the list
	        // mid-pass, the loop goes on by index through the new list.
	        while (i<MyProducts.Count) {
                try {
		            if (String.IsNullOrEmpty(MyProducts[i].ImageName) == false) {
			            // The local copy keeps only the file-name part of the image address, so
			            // two products whose images share a file name share one local file.
			            string ImageFile = (this.ImageDir + Path.GetFileName(MyProducts[i].ImageName)).Replace('\\', Path.DirectorySeparatorChar);
			            if (File.Exists(ImageFile) == false || (DateTime.Now - new FileInfo(ImageFile).LastWriteTime).TotalDays > 30.0) {
				            Console.WriteLine(i + ". " + MyProducts[i].ImageName);
				            Fetched = true;
				            WebRequest myRequest = null;
				            // The product's image address is fetched as given, with a timeout of
				            // 100 seconds.
				            myRequest = WebRequest.Create(MyProducts[i].ImageName);
			                myRequest.Timeout = 100000;
				            if (myRequest is HttpWebRequest) {
					            ((HttpWebRequest)myRequest).AllowAutoRedirect = true;
					            ((HttpWebRequest)myRequest).AllowWriteStreamBuffering = true;
					            ((HttpWebRequest)myRequest).KeepAlive = false;
					            ((HttpWebRequest)myRequest).UserAgent = 
						            System.Reflection.Assembly.GetEntryAssembly().GetName().Name + 
						            " (Teltevex " + Tools.Version + "; " + Environment.OSVersion.ToString() + "; " +
						            ".NET CLR " + Environment.Version.ToString() + " )";
				            }
				            WebResponse myResponse = myRequest.GetResponse();

		                    bool Success = false;
				            // A text/html reply is taken as no image. Any other reply is decoded
				            // into a Bitmap and saved, so a body that is not an image throws. The
				            // catch below swallows that, and the loop moves on to the next product
				            // without trying the other addresses.
				            if (myResponse.ContentType != "text/html") {
			                    Success = true;
					            StreamReader stream = null;
					            stream = new StreamReader(myResponse.GetResponseStream());
					            System.Drawing.Bitmap b = new System.Drawing.Bitmap(stream.BaseStream);
					            b.Save(ImageFile);
					            b.Dispose();
					            stream.Close();
				            }
				            myResponse.Close();
		                    
				            // The two fallbacks replace every 'zoom' in the address with 'detail',
				            // then with 'thumb'; an address without 'zoom' just repeats the same
				            // request.
				            if (Success == false) {
					            // Alternative detail URL
					            myRequest = WebRequest.Create(MyProducts[i].ImageName.Replace("zoom","detail"));
				                myRequest.Timeout = 100000;
					            if (myRequest is HttpWebRequest) {
						            ((HttpWebRequest)myRequest).AllowAutoRedirect = true;
						            ((HttpWebRequest)myRequest).AllowWriteStreamBuffering = true;
						            ((HttpWebRequest)myRequest).KeepAlive = false;
						            ((HttpWebRequest)myRequest).UserAgent = 
							            System.Reflection.Assembly.GetEntryAssembly().GetName().Name + 
							            " (Teltevex " + Tools.Version + "; " + Environment.OSVersion.ToString() + "; " +
							            ".NET CLR " + Environment.Version.ToString() + " )";
					            }
					            myResponse = myRequest.GetResponse();

			                    Success = false;
					            if (myResponse.ContentType != "text/html") {
				                    Success = true;
						            StreamReader stream = null;
						            stream = new StreamReader(myResponse.GetResponseStream());
						            System.Drawing.Bitmap b = new System.Drawing.Bitmap(stream.BaseStream);
						            b.Save(ImageFile);
						            b.Dispose();
						            stream.Close();
					            }
					            myResponse.Close();
					    
					            if (Success == false) {
						            // Alternative thumb URL
						            myRequest = WebRequest.Create(MyProducts[i].ImageName.Replace("zoom","thumb"));
					                myRequest.Timeout = 100000;
						            if (myRequest is HttpWebRequest) {
							            ((HttpWebRequest)myRequest).AllowAutoRedirect = true;
							            ((HttpWebRequest)myRequest).AllowWriteStreamBuffering = true;
							            ((HttpWebRequest)myRequest).KeepAlive = false;
							            ((HttpWebRequest)myRequest).UserAgent = 
								            System.Reflection.Assembly.GetEntryAssembly().GetName().Name + 
								            " (Teltevex " + Tools.Version + "; " + Environment.OSVersion.ToString() + "; " +
								            ".NET CLR " + Environment.Version.ToString() + " )";
						            }
						            myResponse = myRequest.GetResponse();

				                    Success = false;
						            if (myResponse.ContentType != "text/html") {
					                    Success = true;
							            StreamReader stream = null;
							            stream = new StreamReader(myResponse.GetResponseStream());
							            System.Drawing.Bitmap b = new System.Drawing.Bitmap(stream.BaseStream);
						                b.Save(ImageFile);
							            b.Dispose();
							            stream.Close();
						            }
						            myResponse.Close();
						        }
				            }

				            // A short pause between fetches; DoEvents pumps pending window
				            // messages for this thread.
				            Thread.Sleep(50);
				            Application.DoEvents();
				            Thread.Sleep(0);
			            }
		            }
	            } catch {}
	            i++;
            }

	        Console.WriteLine("Download Complete.");
	        this.Busy = false;
	        // OnDownloaded fires again once pictures were fetched, so they are shown.
	        if (Fetched == true && OnDownloaded != null) { OnDownloaded(); }
        }

        public int Count { get { return MyProducts.Count; } }

        /// <summary>
        /// Counts products passing both the current search words and the active filters, scanning
        /// the whole list again on each read.
        /// </summary>
        public int SubCount { 
            get { 
                int C = 0;
                for (int i=0; i<MyProducts.Count; i++) {
                    Product P = MyProducts[i];
                    if (P.InSearch(SearchWords) && P.InFilter(MyFilters)) {
                        C++;
                    }
                }
                return C; 
            }
        }

        /// <summary>
        /// Lower-cases the query and splits it on spaces and punctuation; separators next to each
        /// other leave empty words in the array. An empty or null query clears the search.
        /// </summary>
        public void AddSearch(string Query) {
		    if (String.IsNullOrEmpty(Query)) {
			    SearchWords = null;
		    }else{
			    SearchWords = Query.ToLower().Split(' ','"',',','.',';',':','!','£','$','%','(', ')');
		    }
        }

        /// <summary>
        /// Replaces or adds the named filter, then records a copy of the whole filter set. The copy
        /// shares the value arrays, so changing an array passed in later also changes the history.
        /// </summary>
        public void AddFilter(string FilterName, object[] FilterValues) {
            if (MyFilters.ContainsKey(FilterName) == true) {
                MyFilters[FilterName] = FilterValues;
            } else {
                MyFilters.Add(FilterName, FilterValues);
            }
            Dictionary<string,object[]> History = new Dictionary<string,object[]>();
            Dictionary<string,object[]>.Enumerator e = MyFilters.GetEnumerator();
            while (e.MoveNext()) {
                History.Add(e.Current.Key, e.Current.Value);
            }
            MyHistory.Add(History);
        }
        /// <summary>
        /// The newest snapshot equals the current filters, so undo drops it and restores the one
        /// before. After AddFilter A then B, history holds {A} and {A,B}; one undo leaves {A}, a
        /// second clears all filters, and a third returns false.
        /// </summary>
        public bool UndoHistory() {
            if (MyHistory.Count == 0) {
                return false;
            }
            Dictionary<string,object[]> History = MyHistory[MyHistory.Count-1];
            MyHistory.RemoveAt(MyHistory.Count-1);
            if (MyHistory.Count == 0) {
                MyFilters.Clear();
            } else {
                History = MyHistory[MyHistory.Count-1];
                MyFilters = new Dictionary<string,object[]>(History);
            }
            return true;
        }
        /// <summary>
        /// Clears search, filters and undo history; ResetFilters below keeps the search words.
        /// </summary>
        public void Reset() {
		    SearchWords = null;
		    MyFilters.Clear();
            MyHistory.Clear();
        }

        public int FilterCount { get { return MyFilters.Count; } }
        
        public void ResetFilters() {
            MyFilters.Clear();
            MyHistory.Clear();
        }

        /// <summary>
        /// Groups matching products by category. The first product in a category gives it its
        /// image, and later ones raise its count.
        /// </summary>
        public List<Category> GetCategories() {
            List<Category> Cats = new List<Category>();
            Dictionary<string,Category> CatNames = new Dictionary<string,Category>();

            for (int i = 0; i < MyProducts.Count; i++) {
                Product p = MyProducts[i];
                if (p.InSearch(SearchWords) == true && p.InFilter(MyFilters) == true) {
                    if (CatNames.ContainsKey(p.Category)) {
                        CatNames[p.Category].Count++;
                    }else{
                        Category c = new Category(p.Category, p.ImageName);
                        Cats.Add(c);
                        CatNames.Add(c.Name, c);
                    }
                }
            }

            // Bubble sort the categories, Cheap to ass since there aren't many of them.
            // Misc has to be last
            bool Swap = false;
            do {
                Swap = false;
                for (int b = 0; b < Cats.Count - 1; b++) {
                    // The swap rule sorts names by String.Compare but always moves Misc right. For
                    // Misc, Fridges, Cookers the passes give Cookers, Fridges, Misc.
                    if (Cats[b].Name == "Misc" || (Cats[b + 1].Name != "Misc" && String.Compare(Cats[b].Name, Cats[b + 1].Name) > 0)) {
                        Category Temp = Cats[b];
                        Cats[b] = Cats[b + 1];
                        Cats[b + 1] = Temp;
                        Swap = true;
                    }
                }
            } while (Swap == true);

            return Cats;
        }

        /// <summary>
        /// Same grouping and ordering as GetCategories, but only over the subcategories of the
        /// named category.
        /// </summary>
        public List<Category> GetSubCategories(string CName) {
            List<Category> Cats = new List<Category>();
            Dictionary<string,Category> CatNames = new Dictionary<string,Category>();

            for(int i = 0; i < MyProducts.Count; i++) {
                Product p = MyProducts[i];
                if (p.InSearch(SearchWords) == true && p.InFilter(MyFilters) == true) {
                    if (p.Category == CName) {
                        if (CatNames.ContainsKey(p.SubCategory)) {
                            CatNames[p.SubCategory].Count++;
                        } else {
                            Category c = new Category(p.SubCategory, p.ImageName);
                            Cats.Add(c);
                            CatNames.Add(c.Name, c);
                        }
                    }
                }
            }

            // Bubble sort the categories, Cheap to ass since there aren't many of them.
            // Misc has to be last
            bool Swap = false;
            do {
                Swap = false;
                for (int b = 0; b < Cats.Count - 1; b++) {
                    if (Cats[b].Name == "Misc" || (Cats[b + 1].Name != "Misc" && String.Compare(Cats[b].Name, Cats[b + 1].Name) > 0)) {
                        Category Temp = Cats[b];
                        Cats[b] = Cats[b + 1];
                        Cats[b + 1] = Temp;
                        Swap = true;
                    }
                }
            } while (Swap == true);

            return Cats;
        }

        /// <summary>
        /// Linear scan by Id; returns the first match, or null when none matches.
        /// </summary>
        public Product GetProduct(long NewId) {
		    for (int i = 0; i < MyProducts.Count; i++) {
			    Product p = MyProducts[i];
			    if (p.Id == NewId) { return p; }
		    }
            return null;
        }


        /// <summary>
        /// Products of one category and subcategory that pass search and filters, sorted by brand
        /// then model as one 'Brand Model' string.
        /// </summary>
        public List<Product> GetProducts(string CName, string SubCName) {
            Console.WriteLine("Get " + CName + ":" + SubCName);
            List<Product> Products = new List<Product>();

            for (int i=0; i<MyProducts.Count; i++) {
                Product p = MyProducts[i];
                if (p.Category == CName && p.SubCategory == SubCName) {
                    if (p.InSearch(SearchWords) == true && p.InFilter(MyFilters) == true) {
                        Products.Add(p);
                    }
                }
            }

            // Bubble Sort
            bool Swap = false;
            do {
                Swap = false;
                for (int i = 0; i < Products.Count - 1; i++) {
                    if (String.Compare(Products[i].Brand + " " + Products[i].Model, Products[i + 1].Brand + " " + Products[i + 1].Model) > 0) {
                        Product Temp = Products[i];
                        Products[i] = Products[i + 1];
                        Products[i + 1] = Temp;
                        Swap = true;
                    }
                }
            } while (Swap == true);

            return Products;
        }

        /// <summary>
        /// Builds the filters offered for one subcategory from the products that match the search,
        /// the active filters and that subcategory, so the choices narrow as filters are applied.
        /// Price and Brand are always created; other filters come from the keys of each product's
        /// Values, with type and Options chosen by key name.
        /// </summary>
        public List<Filter> GetFilters(string CName, string SubCName) {
            Dictionary<string,Filter> Filters = new Dictionary<string,Filter>();

            Filter f;

            f = new Filter("Price",FilterTypes.FilterMoney);
            f.Options = 4;
            Filters.Add(f.Name, f); 

            f = new Filter("Brand",FilterTypes.FilterString);
            f.Options = 6;
            Filters.Add(f.Name, f);

            // Determine which properties we are dealing with.
            for (int i=0; i<MyProducts.Count; i++) {
                Product p = MyProducts[i];
                if (p.InSearch(SearchWords) == true && p.InFilter(MyFilters) == true) {
                    if (p.Category == CName && p.SubCategory == SubCName) {
                        // Handle Brand.
                        if (String.IsNullOrEmpty(p.Brand) == false) {
                            Filters["Brand"].AddValue(p.Brand);
                        }
                        // Handle Price.
                        if (p.RetailPrice > 0.0) {
                            Filters["Price"].AddValue(p.RetailPrice);
                        }
                        // Handle values.
                        Dictionary<string,string>.Enumerator v = p.Values.GetEnumerator();
                        while (v.MoveNext()) {
                            if (Filters.ContainsKey(v.Current.Key) == false) {
                                // Keys listed here become numeric filters and all others text.
                                // Options is 4 for Width and Height, 6 for the capacity-type
                                // figures and the listed text keys, and left at its default
                                // otherwise.
                                switch (v.Current.Key) {
                                    case "Depth":
                                    case "Number of Ovens":
                                    case "Num Hotplate Burners":
                                        Filters.Add(v.Current.Key, new Filter(v.Current.Key, FilterTypes.FilterInt32));
                                        break;
                                    case "Width":
                                    case "Height":
                                        f = new Filter(v.Current.Key, FilterTypes.FilterInt32);
                                        f.Options = 4;
                                        Filters.Add(v.Current.Key, f);
                                        break;
                                    case "Water Consumption":
                                    case "Place Settings":
                                    case "Programmes":
                                    case "Wash Load":
                                    case "Washer Spin Speed":
                                    case "Freezer Capacity":
                                    case "Fridge Capacity":
                                    case "Energy Consumption":
                                    case "Gross Capacity":
                                    case "Wattage":
                                        f = new Filter(v.Current.Key, FilterTypes.FilterInt32);
                                        f.Options = 6;
                                        Filters.Add(v.Current.Key, f);
                                        break;

                                    case "Colour":
                                    case "Cooker Fuel Type":
                                    case "Energy Efficiency":
                                    case "Dust Capacity":
                                        f = new Filter(v.Current.Key, FilterTypes.FilterString);
                                        f.Options = 6;
                                        Filters.Add(v.Current.Key, f);
                                        break;

                                    default:
                                        Filters.Add(v.Current.Key, new Filter(v.Current.Key, FilterTypes.FilterString));
                                        break;
                                }
                            }
                            if (String.IsNullOrEmpty(v.Current.Value) == false) {
                                // Numeric filters take values through Tools.ToInt and text ones as
                                // given; empty values are skipped.
                                if (Filters[v.Current.Key].Type == FilterTypes.FilterInt32) {
                                    Filters[v.Current.Key].AddValue(Tools.ToInt(v.Current.Value));
                                } else {
                                    Filters[v.Current.Key].AddValue(v.Current.Value);
                                }
                            }
                        }
                    }
                }
            }

            // Get the filters into a list
            List<Filter> ReturnList = new List<Filter>();

            f = Filters["Price"];
            // A filter with a Count of one or less is left out. Price and Brand, when kept, go in
            // first.
            if (f.Count > 1) { ReturnList.Add(Filters["Price"]); }
            f = Filters["Brand"];
            if (f.Count > 1) { ReturnList.Add(Filters["Brand"]); }

            Filters.Remove("Price");
            Filters.Remove("Brand");

            // Have to add the other filters to the list afterward so that we can 
            // sort them in the corrct order in place.
            Dictionary<string,Filter>.Enumerator enFilt = Filters.GetEnumerator();
            // The remaining filters follow in the dictionary's enumeration order.
            while (enFilt.MoveNext()) {
                if (enFilt.Current.Value.Count > 1) {
                    ReturnList.Add(enFilt.Current.Value);
                }
            }

            // Bubble Sort, Count
            bool Swap = false;
            do {
                Swap = false;
                // This pass starts at the fourth entry, leaving the first three in place, and
                // moves filters with a larger Count ahead.
                for (int i = 3; i < ReturnList.Count - 1; i++) {
                    if (ReturnList[i].Count < ReturnList[i + 1].Count) {
                        Filter Temp = ReturnList[i];
                        ReturnList[i] = ReturnList[i + 1];
                        ReturnList[i + 1] = Temp;
                        Swap = true;
                    }
                }
            } while (Swap == true);

            // Then each neighbouring pair is swapped when FilterOrders.Compare says the first may
            // not come before the second under this subcategory's key. Listed filters thus take
            // their listed order and move ahead of unlisted ones.
            string Key = CName + ":" + SubCName;
            do {
                Swap = false;
                for (int i = 0; i < ReturnList.Count - 1; i++) {
                    if (FilterOrders.Compare(Key, ReturnList[i].Name, ReturnList[i+1].Name) == false) {
                        Filter Temp = ReturnList[i];
                        ReturnList[i] = ReturnList[i + 1];
                        ReturnList[i + 1] = Temp;
                        Swap = true;
                    }
                }
            } while (Swap == true);
            return ReturnList;
        }

        public List<Product> Spotlights {
            get { return MySpotlights; }
            set { MySpotlights = value; }
        }

        public List<Product> Compare {
            get { return MyCompare; }
            set { MyCompare = value; }
        }
    }

    /// <summary>
    /// Reads the per-subcategory filter order once and answers pairwise ordering questions for
    /// GetFilters.
    /// </summary>
    public class FilterOrders {
        /// <summary>
        /// Each child of the root in Filters.xml beside the executable gives a
        /// 'Category:SubCategory' key and a comma list of filter names. Any error, including a
        /// repeated key, is logged and ends reading, keeping entries already added; Loaded is set
        /// anyway, so the file is not read again.
        /// </summary>
        public static void LoadFilters() {
            if (Loaded == false) {
                try {
                    string PFile = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Filters.xml";
                    string Data = Tools.Load(PFile);
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.LoadXml(Data);
                    for (System.Xml.XmlNode sel=doc.DocumentElement.FirstChild; sel != null; sel=sel.NextSibling) {
                        MyFilters.Add(sel.Attributes["category"].Value, sel.Attributes["order"].Value.Split(','));
                    }
                }catch(Exception e) {
                    Errors.AddError("Load Filter Order", e.Message, true);
                }
                Loaded = true;
            }
        }
        private static Dictionary<string,string[]> MyFilters = new Dictionary<string,string[]>();
        private static bool Loaded = false;
        /// <summary>
        /// Returns true when PropertyA may stay before PropertyB. With order Price,Brand,Width,
        /// Compare(key, Width, Brand) finds A=2 and B=1 and returns false, so they are swapped. An
        /// unlisted B gives true, an unlisted A with a listed B gives false, and a key with no
        /// entry always gives true. Names not in the list are written to the console.
        /// </summary>
        public static bool Compare(string NewCategory, string PropertyA, string PropertyB) {
            if (Loaded == false) { LoadFilters(); }
            if (MyFilters.ContainsKey(NewCategory) == true) {
                string[] Orders = MyFilters[NewCategory];
                int A = -1;
                int B = -1;
                for (int i=0; i<Orders.Length; i++) {
                    // The else-if means equal names only set A, so B stays -1 and the result is
                    // true.
                    if (Orders[i] == PropertyA) {
                        A = i;
                    } else if (Orders[i] == PropertyB) {
                        B = i;
                    }
                }
                if (A == -1) { System.Console.WriteLine("Sort " + PropertyA + " " + A + " " + NewCategory); } 
                if (B == -1) { System.Console.WriteLine("Sort " + PropertyB + " " + B + " " + NewCategory); } 
                if (B == -1) { return true; }
                if (A == -1 && B >= 0) { return false; }
                if (A > B) { return false; }
            }
            return true;
        }
    }
}
