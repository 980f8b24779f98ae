using System;
using NorvoZo;
using Xunit;

namespace NorvoZo.Tests.Core
{
    public class StyleCollectionTests
    {
        [Fact]
        public void ParagraphStylesAreAddedFoundAndCopied()
        {
            ObteZoCore core = new ObteZoCore();
            ParagraphStyleCollection styles = new ParagraphStyleCollection(core);
            ParagraphStyle heading = new ParagraphStyle("Heading");
            heading.FollowingStyle = "Body";

            Assert.True(styles.Add(heading));
            Assert.True(styles.Add(new ParagraphStyle("Body", "Heading")));
            Assert.False(styles.Add(new ParagraphStyle("Heading")));

            ParagraphStyle found = styles.GetItem("Heading");
            Assert.Equal("Body", found.FollowingStyle);
            Assert.NotSame(found, styles.GetItem("Heading"));
            Assert.Null(styles.GetItem("heading"));

            ParagraphStyle[] copied = new ParagraphStyle[3];
            styles.CopyTo(copied, 1);
            Assert.Null(copied[0]);
            Assert.Equal("Heading", copied[1].Name);
            Assert.Equal("Body", copied[2].Name);
        }

        [Fact]
        public void InlineStylesAreKeptApartFromParagraphStyles()
        {
            ObteZoCore core = new ObteZoCore();
            new ParagraphStyleCollection(core).Add(new ParagraphStyle("Emphasis"));
            InlineStyleCollection inline = new InlineStyleCollection(core);

            Assert.Null(inline.GetItem("Emphasis"));
            Assert.True(inline.Add(new InlineStyle("Emphasis")));
            Assert.Equal("Emphasis", inline.GetItem("Emphasis").Name);
            InlineStyle[] copied = new InlineStyle[1];
            inline.CopyTo(copied, 0);
            Assert.Equal("Emphasis", copied[0].Name);
        }
    }
}
