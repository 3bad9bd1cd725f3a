/*
 * Groups granted rewards by gift box reference, with each key holding a list of GrantedItems
 * entries. Callers add whole groups or single grants, sum everything into ItemAmounts and count
 * entries per reference. Entries are popped from the end of a list, and the key is removed once
 * its list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Model;

public class GiftBoxRewards : Dictionary<string, List<GrantedItems>>
{
  public Model.ItemAmounts Total
  {
    get
    {
      Model.ItemAmounts totalAmounts = new Model.ItemAmounts();
      foreach (var valuePair in this)
      {
        foreach (var grantedItems in valuePair.Value)
        {
          totalAmounts.AddItemAmounts(grantedItems.Total);
        }
      }

      return totalAmounts;
    }
  }

  public void AddRewards(GiftBoxRewards otherGiftBoxRewards)
  {
    if (otherGiftBoxRewards == null)
    {
      return;
    }
    foreach (KeyValuePair<string, List<GrantedItems>> valuePair in otherGiftBoxRewards)
    {
      AddRewards(valuePair.Key, valuePair.Value);
    }
  }

  public void AddRewards(string giftBoxReference, GrantedItems rewardAmounts)
  {
    this.CreateOrAddToList(giftBoxReference, rewardAmounts);
  }

  public void AddRewards(string giftBoxReference, List<GrantedItems> rewardAmounts)
  {
    this.CreateOrAddToList(giftBoxReference, rewardAmounts);
  }
  
  public int GetTotalAmount(string reference)
  {
    if (!ContainsKey(reference))
      return 0;

    // Counts list entries, not item quantities.
    return this[reference].Count;
  }

  public GrantedItems PopNext()
  {
    // Takes from whichever key FirstKey yields, and Dictionary enumeration order is not guaranteed
    // to follow insertion order.
    return PopNextAtReference(this.FirstKey());
  }

  public GrantedItems PopNextAtReference(string reference)
  {
    if (Count == 0 || !ContainsKey(reference))
    {
      return null;
    }

    List<GrantedItems> items = this[reference];
    var item = items.Last();
    items.RemoveAt(items.Count - 1);
    if (items.IsEmpty())
    {
      Remove(reference);
    }

    return item;
  }

  public List<GrantedItems> PopMultipleAtReference(string reference, int count)
  {
    List<GrantedItems> returnList = new List<GrantedItems>();
    for (int i = 0; i < count; i++)
    {
      // Adds null once the reference runs out, so the result holds count entries whenever count is
      // positive.
      returnList.Add(PopNextAtReference(reference));
    }

    return returnList;
  }

  public Model.ItemAmount GetGiftBoxItemAmount(int index = 0)
  {
    List<string> keys = Keys.AsList();
    // An out-of-range index maps to null, and the other overload then returns null.
    string giftBoxReference = index >= 0 && index < keys.Count ? keys[index] : null;

    return GetGiftBoxItemAmount(giftBoxReference);
  }

  public Model.ItemAmount GetGiftBoxItemAmount(string giftBoxReference)
  {
    // A non-null reference missing from the dictionary makes the indexer throw
    // KeyNotFoundException.
    return (giftBoxReference == null) ? null : new Model.ItemAmount(giftBoxReference, this[giftBoxReference].Count);
  }
}
