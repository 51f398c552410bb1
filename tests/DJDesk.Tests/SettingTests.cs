using DJDesk.Help;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace DJDesk.Tests
{
    public class SettingTests
    {
        [Fact]
        public void LanguageListHoldsElevenLanguagesOrderedByMemberName()
        {
            var names = new SettingHandler().LanguageList.Select(l => l.FieldName).ToList();

            Assert.Equal(11, names.Count);
            Assert.Equal(names.OrderBy(n => n).ToList(), names);
        }

        [Fact]
        public void LanguageSelectsByPrefixAndFallsBackToEnglish()
        {
            var setting = new SettingHandler();
            var raised = new List<string>();
            setting.LanguageChangedHandler += raised.Add;

            setting.Language = "pt-BR";
            Assert.Equal("pt-PT", ((LanguageModel)setting.CurrentItem).RegionCode);

            setting.Language = "xx-XX";
            Assert.Equal("en-US", setting.Language);
            Assert.Equal("en-US", ((LanguageModel)setting.CurrentItem).RegionCode);

            setting.CurrentItem = setting.LanguageList.First(l => l.RegionCode == "ja-JP");
            Assert.Equal("ja-JP", setting.Language);
            Assert.Equal(new[] { "pt-BR", "xx-XX", "ja-JP" }, raised);
        }

        [Fact]
        public void ShippedProductsEachHaveAnEnglishEntry()
        {
            // ProductModel's image property needs WPF, so the same JSON is read as plain objects.
            var products = JArray.Parse(Encoding.UTF8.GetString(Properties.Resources.Products));

            Assert.True(products.Count >= 2);
            Assert.All(products, p => Assert.False(string.IsNullOrEmpty((string)p["MultiLanguageDictionary"]["en-US"]["DisplayName"])));
        }
    }
}
