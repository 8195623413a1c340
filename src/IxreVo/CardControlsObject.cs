using System.Collections.Generic;
using Xamarin.Forms;

namespace IxreVo
{
    public class CardControlsObject
    {
        /// <summary>
        /// Starts empty; each layout choice must be added before lookup.
        /// </summary>
        public Dictionary<CardLayoutSettings, CardLayoutData> cardSettings { get; set; }
        public CardLayoutSettings currentLayout { get; set; }

        public bool verticalCards { get; set; }

        public Dictionary<bool, DataTemplate> templateData { get; set; }

        public CardControlsObject(DataTemplate vertical, DataTemplate landscape)
        {
            cardSettings = new Dictionary<CardLayoutSettings, CardLayoutData>();
            // Key true maps to the vertical (portrait) template and false to the landscape one, so
            // the verticalCards flag selects a template by indexing this dictionary.
            templateData = new Dictionary<bool, DataTemplate>() { { true, vertical }, { false, landscape } };
        }
    }

    public class CardLayoutData
    {
        public int contentSpacing { get; set; }
        public int fontSize { get; set; }
        public int imageSize { get; set; }
        public int numColumns { get; set; }
    }
}
