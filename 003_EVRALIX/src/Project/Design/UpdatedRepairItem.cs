using EVRALIX.Serialization;

using EVRALIX.Project.IDs;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design
{
	#region UpdatedRepairItem Class
     /// <summary>
     /// UpdatedRepairItem class supports the item located when CompareToRepairItems is updated.
     /// </summary>
	public partial class UpdatedRepairItem : IID, IDSISerializer, IDSIEmbeddedSerializer
	{
		#region Private Attributes

          #region CompareToRepairItems independent

               public int ID { get; set; }       //! ID associated with higher repair screen item
               public string Name { get; set; } = string.Empty;      //! Name field from repair screen item
               public Item RepairItem { get; set; } = null;  //! Higher repair screen item

          #endregion CompareToRepairItems independent

          #region CompareToRepairItems dependent

               /// <summary>
               /// Filled from lower levels by the layered constructor and AddFailuresFromLower,
               /// never from this level.
               /// </summary>
               public FailureItemCollection LowerRootFailures { get; set; } = new FailureItemCollection();   //!Collection of lower level root cause failures for this item
               public FailureItemCollection AtLevelRootFailures { get; set; } = new FailureItemCollection(); //!Collection of local root cause failures for this Repair CompareToRepairItems

          #endregion CompareToRepairItems dependent

     #endregion Private Attributes

     #region Public Methods

          #region Constructors

              public UpdatedRepairItem()
              {
                   this.RepairItem = null;
                   this.ID = 0;
                   this.Name = string.Empty;
                   this.LowerRootFailures = new FailureItemCollection();
                   this.AtLevelRootFailures = new FailureItemCollection();
              }

              /// <summary>
              /// item must not be null; ID and Name are copied once and do not follow later changes
              /// to the item.
              /// </summary>
              public UpdatedRepairItem(Item item)
              {
                    this.RepairItem = item;
                    this.ID = item.ID;
                    this.Name = item.Name;
                    this.LowerRootFailures = new FailureItemCollection();
                    this.AtLevelRootFailures = new FailureItemCollection();
              }

              // Called to create a new CompareToRepairItems on a higher layer in a layered system
              public UpdatedRepairItem(Item higherItem, UpdatedRepairItem lowerItem)
              {
                    this.RepairItem = higherItem;
                    this.ID = higherItem.ID;
                    this.Name = higherItem.Name;
                    this.LowerRootFailures = new FailureItemCollection();
                    this.AtLevelRootFailures = new FailureItemCollection();
                    // Only the lower item's at-level failures are copied here, not its own lower
                    // failures; AddFailuresFromLower copies both lists. The FailureItem references
                    // are shared, not cloned.
                    foreach (FailureItem flr in lowerItem.AtLevelRootFailures)
                    {
                         this.LowerRootFailures.Add(flr);
                    }
              }

          #endregion Constructors
          #region Adding root failures from the next lower level in a layered UUT

              // This function is called when a CompareToRepairItems is created on the next higher UUT
              public void AddFailuresFromLower(UpdatedRepairItem lowerItem)
              {
                    // Both lists of the lower item are appended with no duplicate check, so
                    // calling this twice with the same item adds every failure twice.
                    foreach (FailureItem flr in lowerItem.AtLevelRootFailures)
                    {
                         this.LowerRootFailures.Add(flr);
                    }
                    // Adding the lower item's own lower failures carries root causes up through
                    // every layer, not just one.
                    foreach (FailureItem flr in lowerItem.LowerRootFailures)
                    {
                         this.LowerRootFailures.Add(flr);
                    }
              }

          #endregion Adding root failures from the next lower level in a layered UUT

     #endregion Public Methods
	}

     #endregion UpdatedRepairItem Class
}
