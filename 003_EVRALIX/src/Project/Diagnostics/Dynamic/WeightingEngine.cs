/*
 * Keeps a list of Weighting records, each with a raw, normal and final weight plus an integer,
 * under a weighting type, and hands back the final weight by index.
 */
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics.Dynamic.Enums;
using EVRALIX.Project.IDs;
using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics.Dynamic
{
    public class WeightingEngine
    {
        #region Public Properties
        public WeightingType WeightType { get; set; }
        public List<Weighting> Weightings { get; set; }
       
        #endregion Public Properties

        public struct Weighting
        {
            public Weighting (double raw, double normal, double weight, int FTemp)
            {
                this.Raw = raw;
                this.Normal = normal;
                this.Weight = weight;
                this.FTemp = FTemp;
            }
            public double Raw { readonly get; set; }
            public double Normal { readonly get; set; }
            public double Weight { readonly get; set; }
            public int FTemp { readonly get; set; }
        }
        #region Constructor  
        public WeightingEngine()
        {
            Weightings = new List<Weighting>();
        }
        #endregion Public Methods   
		/// <summary>
		/// Copies the entry's Weight into weight and returns true. It returns false with weight
		/// unchanged when weight comes in as 0.0, the list is empty, or index lies outside
		/// 0..Count-1, for example index 3 with three entries.
		/// </summary>
		public bool GetWeighting(ref double weight, int index)
        {
            if (weight == 0.0 || Weightings.Count == 0 ) return false;
            if (index < 0 || index > (Weightings.Count - 1) ) return false;
            weight = Weightings[index].Weight;
            return true;  
        }

    }
}
