using System;
using System.Collections.Generic;
using NorvoZo;
using NorvoZo.Barcode;
using NorvoZo.DataVisualization;
using Xunit;

namespace NorvoZo.Tests.Core
{
    public class DocumentCollectionTests
    {
        [Fact]
        public void XmlElementsAreEnumeratedAndRemoved()
        {
            ObteZoCore core = new ObteZoCore();
            XmlElementCollection elements = new XmlElementCollection(core, "item");
            Assert.Equal(0, elements.Count);

            Assert.True(elements.Add(new XmlElement("first"), -1, -1));
            Assert.True(elements.Add(new XmlElement("second"), -1, 0));
            Assert.True(elements.Add(new XmlElement("zeroth"), 0, 1));

            List<string> texts = new List<string>();
            foreach (XmlElement element in elements)
                texts.Add(element.Text);
            Assert.Equal(new[] { "zeroth", "first", "second" }, texts);
            Assert.Equal("second", elements.GetItem(3).Text);
            Assert.Equal("zeroth", elements.GetItem().Text);

            Assert.True(elements.Remove(1));
            Assert.Equal(2, elements.Count);
            Assert.False(elements.Remove(3));
            Assert.Throws<ArgumentOutOfRangeException>(() => elements.GetItem(3));
            Assert.Throws<ArgumentOutOfRangeException>(() => elements.GetItem(0));
            Assert.Equal(0, new XmlElementCollection(core, "other").Count);
        }

        [Fact]
        public void ControlCollectionEnumeratesAndClearsItsFrames()
        {
            ObteZoCore core = new ObteZoCore();
            BarcodeCollection barcodes = new BarcodeCollection(core, core.ᜀ());
            Assert.True(barcodes.Add(new BarcodeFrame(new TXBarcodeControl { Text = "A" }), -1));
            Assert.True(barcodes.Add(new BarcodeFrame(new TXBarcodeControl { Text = "B" }), FrameInsertionMode.DisplaceText));

            List<string> texts = new List<string>();
            foreach (BarcodeFrame frame in barcodes)
                texts.Add(frame.Barcode.Text);
            Assert.Equal(new[] { "A", "B" }, texts);
            Assert.Equal(2, barcodes.Count);
            BarcodeFrame[] copied = new BarcodeFrame[2];
            barcodes.CopyTo(copied, 0);
            Assert.Equal("B", copied[1].Barcode.Text);

            barcodes.Clear();
            Assert.Equal(0, barcodes.Count);
            Assert.False(barcodes.GetEnumerator().MoveNext());
            Assert.Throws<ArgumentException>(() => barcodes.Add(new BarcodeFrame(null), -1));
        }
    }
}
