/*
 * One entry in a word book: the word, its spelling, meaning, audio reference, date added and
 * mastery level. It also holds text-valued template and margin keys, flags for what to show, and
 * whether a checkbox and selection are active. Every property stores through Caliburn.Micro's Set,
 * which raises PropertyChanged only when the value changes. Toggling IsShowWord, IsShowSpell or
 * IsShowMeaning therefore notifies only that one property.
 */
namespace RenraVex
{
    public class WordBookItemInfo : Caliburn.Micro.PropertyChangedBase
    {
        private string wordName;

        public string WordName
        {
            get { return wordName; }
            set { this.Set(ref wordName, value); }
        }

        private string wordSpell;

        public string WordSpell
        {
            get { return wordSpell; }
            set { this.Set(ref wordSpell, value); }
        }

        private string wordDesc;

        public string WordDesc
        {
            get { return wordDesc; }
            set { this.Set(ref wordDesc, value); }
        }

        private string wordVoice;

        public string WordVoice
        {
            get { return wordVoice; }
            set { this.Set(ref wordVoice, value); }
        }

        /// <summary>
        /// The date is held as preformatted text, so sorting these strings orders them by text, not
        /// by calendar date.
        /// </summary>
        private string wordAddDate;

        public string WordAddDate
        {
            get { return wordAddDate; }
            set { this.Set(ref wordAddDate, value); }
        }

        /// <summary>
        /// A plain int with no range check.
        /// </summary>
        private int wordMastery;

        public int WordMastery
        {
            get { return wordMastery; }
            set { this.Set(ref wordMastery, value); }
        }

        /// <summary>
        /// Template and panel choices are stored as strings; this class does not resolve them to
        /// templates.
        /// </summary>
        private string posShowDataTemplate;

        public string PosShowDataTemplate
        {
            get { return posShowDataTemplate; }
            set { this.Set(ref posShowDataTemplate, value); }
        }

        private string templateRanPanel;

        public string TemplateRanPanel
        {
            get { return templateRanPanel; }
            set { this.Set(ref templateRanPanel, value); }
        }

        private bool isShowWord;

        public bool IsShowWord
        {
            get { return isShowWord; }
            set { this.Set(ref isShowWord, value); }
        }

        private bool isShowSpell;

        public bool IsShowSpell
        {
            get { return isShowSpell; }
            set { this.Set(ref isShowSpell, value); }
        }

        private bool isShowMeaning;

        public bool IsShowMeaning
        {
            get { return isShowMeaning; }
            set { this.Set(ref isShowMeaning, value); }
        }

        private string firstLetter;

        public string FirstLetter
        {
            get { return firstLetter; }
            set { this.Set(ref firstLetter, value); }
        }

        private string itemMargin;

        public string ItemMargin
        {
            get { return itemMargin; }
            set { this.Set(ref itemMargin, value); }
        }

        /// <summary>
        /// IsShowCheckBox and IsSelected are independent; hiding the checkbox does not clear
        /// IsSelected.
        /// </summary>
        private bool isShowCheckBox;

        public bool IsShowCheckBox
        {
            get { return isShowCheckBox; }
            set { this.Set(ref isShowCheckBox, value); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.Set(ref isSelected, value); }
        }

    }
}
