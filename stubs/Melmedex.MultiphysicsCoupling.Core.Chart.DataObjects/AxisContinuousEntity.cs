// Stand-in for the coupling core's chart axis: the quantity it shows, its scale, title and range.
namespace Melmedex.MultiphysicsCoupling.Core.Chart.DataObjects
{
    using System.Collections.Generic;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
    using Melviren.SceneGraphChart.View;

    public class AxisContinuousEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "AxisContinuous"; }
        }

        public string QuantityName { get; set; }

        public string Title { get; set; }

        public Scale Scale { get; set; }

        public bool AutomaticRange { get; set; } = true;

        public double RangeMinimum { get; set; }

        public double RangeMaximum { get; set; } = 1.0;

        /// <summary>The axis node the chart view shows for this axis.</summary>
        public Melviren.SceneGraphChart.Nodes.AxisContinuous SceneGraphAxis { get; set; }

        /// <summary>A range limit by name, "RangeMinimum" or "RangeMaximum".</summary>
        public object GetRangePropertyValue(string name)
        {
            return name == "RangeMinimum" ? this.RangeMinimum : this.RangeMaximum;
        }

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                if (!this.AutomaticRange && this.RangeMinimum >= this.RangeMaximum)
                {
                    errors["Range"] = "The range minimum of " + this.DisplayText + " must be less than its maximum.";
                }
                return errors;
            }
        }
    }
}
