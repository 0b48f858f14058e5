/*
 * Checks which setters of two window models raise PropertyChanged and in what order, and that a
 * price detail keeps its four fields through an XmlSerializer round trip under an ACTPD element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using LorneLio.Upgrader;
using QDUUI.Model.UC;
using QDUUI.ViewModel.NG;
using Xunit;

namespace LorneLio.Tests
{
    /// <summary>
    /// The window models' change notices, and the price details as the program stores them.
    /// </summary>
    public class WindowModelTests
    {
        /// <summary>
        /// The returned list fills as notices arrive, so it must be taken before any property is
        /// set.
        /// </summary>
        private static List<string> Notices(INotifyPropertyChanged model)
        {
            List<string> names = new List<string>();
            model.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
            return names;
        }

        [Fact]
        public void WindowModelsNameEachNotifyingPropertyInItsNotice()
        {
            cDisplayResult result = new cDisplayResult();
            List<string> resultNotices = Notices(result);
            // sGuid here and DriverName below are set but appear in no expected list, so setting
            // them must raise no notice.
            result.sGuid = System.Guid.NewGuid();
            result.Icon = "icon";
            result.ScanPhase = "phase";
            result.DetectedItem = "item";

            DriverErrorDetails details = new DriverErrorDetails();
            List<string> detailNotices = Notices(details);
            details.DriverName = "driver";
            details.ProblemDetectedCount = true;

            // Each notifying property must appear once, in the order it was set.
            Assert.Equal(new[] { "Icon", "ScanPhase", "DetectedItem" }, resultNotices);
            Assert.Equal(new[] { "ProblemDetectedCount" }, detailNotices);
        }

        [Fact]
        public void PriceDetailIsStoredAsAnActpdElementAndReadBack()
        {
            cPriceDetail price = new cPriceDetail { SalePriceDesc = "29.95 USD", SalePriceFoundDesc = "found", Langcode = "en", CountryCode = "US" };
            XmlSerializer serializer = new XmlSerializer(typeof(cPriceDetail));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, price);

            // The element name checked here is the one the program stores price details under.
            Assert.Contains("<ACTPD", writer.ToString());
            // Reads back the very text just written, so all four fields must survive serialization
            // unchanged.
            cPriceDetail read = (cPriceDetail)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(new[] { "29.95 USD", "found", "en", "US" }, new[] { read.SalePriceDesc, read.SalePriceFoundDesc, read.Langcode, read.CountryCode });
        }
    }
}
