/*
 * Mutable session settings that default to the "NeverSave" save action and no unit ID requirement.
 */
namespace EVRALIX.Workbench.Session
{
    public class SessionOptions {
        public string SaveAction {
            get; set;
        }
        public bool RequireUnitID {
            get; set;
        }

        public SessionOptions () {
            SaveAction = "NeverSave"; 
            RequireUnitID = false;
        }
    }
}
