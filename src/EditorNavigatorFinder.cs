/*
 * Searches a ListBox whose items are TextBlocks that carry their plain text in Tag. Find rebuilds
 * every item, highlighting the matches, and records the indices of matching items. Next, Previous,
 * First and Last then move the selection through those indices and write "n/total" to the optional
 * status block. Navigation needs HasFindings to be true, because with null findings the index
 * lookup throws. Reset restores plain items and drops the findings.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  public class EditorNavigatorFinder
  {
    private ListBox myListBox = null;

    private TextBlock myResultStatusTextBlock = null;

    /// <summary>
    /// Null rather than empty when nothing matched, which is what HasFindings tests.
    /// </summary>
    private IList<int> myFindings = null;

    /// <summary>
    /// -1 means no finding has been visited yet.
    /// </summary>
    private int myFindingIndex = -1;

    public EditorNavigatorFinder(ListBox theListBox, TextBlock theResultStatusTextBlock)
    {
      myListBox = theListBox;
      myResultStatusTextBlock = theResultStatusTextBlock;
    }

    public bool HasFindings
    {
      get
      {
        return myFindings != null;
      }
    }

    public int NumberOfFindings
    {
      get
      {
        return (myFindings != null) ? myFindings.Count : 0;
      }
    }

    public void Find(string thePattern)
    {
      List<int> theFindings = new List<int>();
      TextBlock theListItem = null;
      // The pattern is used as a regular expression, so metacharacters take effect, and an invalid
      // pattern makes the Regex constructor throw ArgumentException.
      Regex theRx = new Regex(string.Format("({0})", thePattern));

      for (int theIndex = 0; theIndex < myListBox.Items.Count; theIndex++)
      {
        string theItemText = (myListBox.Items[theIndex] as TextBlock).Tag as string;
        
        // Each item is removed and a new one inserted at the same index, so the item count and
        // positions stay the same and the recorded indices stay valid.
        myListBox.Items.RemoveAt(theIndex);

        if (theRx.IsMatch(theItemText))
        {
          theListItem = EditPanel.GetColoredListItem(theItemText, theRx);
          theFindings.Add(theIndex);
        }
        else
        {
          theListItem = EditPanel.GetListItem(theItemText);
        }

        // The new item gets the plain text in its Tag so a later Find or Reset can read it again.
        theListItem.Tag = theItemText;
        myListBox.Items.Insert(theIndex, theListItem);
      }

      myFindings = (theFindings.Count > 0) ? theFindings : null;
      // Resetting to -1 makes the next Next start at the first finding and the next Previous start
      // at the last.
      myFindingIndex = -1;
    }

    public void Reset()
    {
      for (int theIndex = 0; theIndex < myListBox.Items.Count; theIndex++)
      {
        string theItemText = (myListBox.Items[theIndex] as TextBlock).Tag as string;

        myListBox.Items.RemoveAt(theIndex);

        TextBlock theListItem = EditPanel.GetListItem(theItemText);
        theListItem.Tag = theItemText;
        myListBox.Items.Insert(theIndex, theListItem);
      }

      myFindings = null;
    }

    public void Next()
    {
      // Wraps around: with 3 findings, index 2 moves to 0.
      myFindingIndex = GetNextIndex();

      myListBox.SelectedIndex = myFindings[myFindingIndex];
      myListBox.ScrollIntoView(myListBox.SelectedItem);

      if (myResultStatusTextBlock != null)
        myResultStatusTextBlock.Text = string.Format("{0}/{1}", (myFindingIndex + 1).ToString(), NumberOfFindings.ToString());
    }

    public void Previous()
    {
      myFindingIndex = GetPreviousIndex();
      
      myListBox.SelectedIndex = myFindings[myFindingIndex];
      myListBox.ScrollIntoView(myListBox.SelectedItem);

      if (myResultStatusTextBlock != null)
        myResultStatusTextBlock.Text = string.Format("{0}/{1}", (myFindingIndex + 1).ToString(), NumberOfFindings.ToString());
    }

    public void First()
    {
      myFindingIndex = 0;

      myListBox.SelectedIndex = myFindings[myFindingIndex];
      myListBox.ScrollIntoView(myListBox.SelectedItem);

      if (myResultStatusTextBlock != null)
        myResultStatusTextBlock.Text = string.Format("1/{0}", NumberOfFindings.ToString());
    }

    public void Last()
    {
      myFindingIndex = myFindings.Count - 1;
      
      myListBox.SelectedIndex = myFindings[myFindingIndex];
      myListBox.ScrollIntoView(myListBox.SelectedItem);

      if (myResultStatusTextBlock != null)
        myResultStatusTextBlock.Text = string.Format("{0}/{0}", NumberOfFindings.ToString());
    }

    private int GetNextIndex()
    {
      if (myFindingIndex == -1)
        return 0;
      else if ((myFindingIndex + 1) == myFindings.Count)
        return 0;
      else
        return (myFindingIndex + 1);
    }

    private int GetPreviousIndex()
    {
      // From the unvisited state, or from index 0, this goes to the last finding.
      if (myFindingIndex == -1)
        return myFindings.Count - 1;
      else if ((myFindingIndex - 1) == -1)
        return myFindings.Count - 1;
      else
        return (myFindingIndex - 1);
    }
  }
}
