/*
 * Base for appearance kinds; each subclass reports its AppearanceType.
 */
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Types
{
   public abstract class AbstractAppearance
   {
      public abstract AppearanceType AppearanceType { get; }
   }
}
