using System;
using System.Collections;


namespace Teltevex.KioskLibrary
{
	/// <summary>
	/// Keeps track of the history of pages that have been loaded.
	/// </summary>
	internal class History
	{
		/// <summary>
		/// The list of web pages visited.
		/// </summary>
		private ArrayList MyPages = new ArrayList();

		/// <summary>
		/// The current top page visited.
		/// </summary>
		private int CurrentPosition = -1;

        /// <summary>
        /// Adds a page to the history stack of web pages being visited.
        /// </summary>
        /// <param name="NewUrl">The new page that has been visited.</param>
        /// <param name="NewSource">The source that archives the url.</param>
		public void AddPage(Uri NewUrl, String NewSource)
		{
			// make sure not to duplicate urls.
			if (CurrentPosition > -1)
			{
				HistoryItem Item = (HistoryItem)MyPages[CurrentPosition];

				// Revisiting the current top url only refreshes its source, so a reload does not
				// push a duplicate entry.
				if (Item.Url == NewUrl)
				{
					Item.Source = NewSource;
					return;
				}
			}

			// New pages are always appended at the top; the list keeps no forward entries.
			CurrentPosition += 1;
            MyPages.Add(new HistoryItem(NewUrl, NewSource));
		}

		/// <summary>
		/// Gets the position of the current page visited in the history.
		/// </summary>
		public int Position
		{
			get
			{
				return CurrentPosition;
			}
		}

		/// <summary>
		/// Goes back a history item and removes it.
		/// </summary>
		/// <returns>The previous url that was visited.</returns>
		public HistoryItem GoBack()
		{
			// The current page is discarded rather than kept for going forward; the caller gets
			// the page now on top.
			MyPages.RemoveAt(CurrentPosition);
			CurrentPosition -= 1;

			return (HistoryItem)MyPages[CurrentPosition];
		}

        /// <summary>
        /// Clear the current open history of page visisting.
        /// </summary>
        public void Clear()
        {
            MyPages.Clear();
            // -1 marks an empty history; AddPage relies on this to skip the duplicate check.
            CurrentPosition = -1;
        }
	}

    /// <summary>
    /// An item of history for a web page. Not the same as a HistoryElement on page.
    /// </summary>
	internal class HistoryItem
	{
        /// <summary>
        /// Url of the web page.
        /// </summary>
		public Uri Url;

        /// <summary>
        /// Raw xml text of the web page.
        /// </summary>
        public String Source = null;

        /// <summary>
        /// Create the history of a page that's has been visited.
        /// </summary>
        /// <param name="NewUrl">The page visited.</param>
        /// <param name="NewSource">The source of the web page.</param>
        public HistoryItem(Uri NewUrl, String NewSource)
        {
            Url = NewUrl;
            Source = NewSource;
        }
	}
}
