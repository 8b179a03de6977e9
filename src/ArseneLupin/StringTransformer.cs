/*
 * Rewrites a stored string with literal find-and-replace pairs: set StringToTransform, add pairs,
 * then call TransformString or ToString for the trimmed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrevia.ApplicationBlocks.ArseneLupin
{
    public class StringTransformer
    {
        public Dictionary<string, string> ExpressionTransformations { get; set; }
        public void AddTransformation(string from, string to)
        {
            this.ExpressionTransformations.Add(from, to);
        }
        public void RemoveTransformation(string from)
        {
            this.ExpressionTransformations.Remove(from);
        }
        public StringTransformer() : this("") { }
        public StringTransformer(string stringToTransform)
        {
            this.StringToTransform = stringToTransform;
            this.ExpressionTransformations = new Dictionary<string, string>();
        }
        public StringTransformer(StringTransformer other)
            : this(other.StringToTransform)
        {
            // The copy shares the other transformer's dictionary, so pairs added to either
            // afterwards apply to both.
            this.ExpressionTransformations = other.ExpressionTransformations;
        }

        public string StringToTransform { get; set; }

        public string TransformString()
        {
            // With no pairs, or a null or empty input, the input comes back as is, untrimmed.
            if (!this.ExpressionTransformations.Any() || string.IsNullOrEmpty(this.StringToTransform))
            {
                return this.StringToTransform;
            }
            string rString = this.StringToTransform;
            foreach (string from in this.ExpressionTransformations.Keys)
            {
                // Each pair works on the previous pair's output: pairs a to b then b to c turn
                // "ab" into "cc".
                rString = rString.Replace(from, ExpressionTransformations[from]);
            }

            return rString.Trim();
        }

        public override string ToString()
        {
            return TransformString();
        }
    }
}
