/*
 * One answer option of a question. Value, ValueMin and ValueMax are strings, and only IsSelected
 * raises PropertyChanged when it is toggled.
 */
namespace Caldeno.Models.MyTastes
{
    public class Answer : BaseItem
    {
        public string Id { get; set; }
        public string QuestionId { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public string ValueMax { get; set; }
        public string ValueMin { get; set; }

        private bool _isSelected;
        public bool IsSelected 
        { 
            get => _isSelected;
            set => SetProperty(ref _isSelected, value, nameof(IsSelected), null);
        }
    }
}
