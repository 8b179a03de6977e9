/*
 * Checks that StringTransformer applies its replacements in the order they were added, each on the
 * result of the one before. It also checks that it trims only when it has replacements and removes
 * a replacement by its search text.
 */
using Solrevia.ApplicationBlocks.ArseneLupin;
using Xunit;

namespace Solrevia.ApplicationBlocks.Tests
{
    public class StringTransformerTests
    {
        [Fact]
        public void TransformString_ChainsReplacementsAndTrims_OnlyWhenThereAreAny()
        {
            StringTransformer t = new StringTransformer(" <b>x</b> ");
            Assert.Equal(" <b>x</b> ", t.TransformString());

            t.AddTransformation("<b>", "[");
            t.AddTransformation("[", "(");
            t.AddTransformation("</b>", ")");
            Assert.Equal("(x)", t.TransformString());

            t.RemoveTransformation("[");
            Assert.Equal("[x)", t.TransformString());
        }
    }
}
