/*
 * One wizard page that holds its tiles in Items. IsCurrent raises PropertyChanged when it changes,
 * Columns defaults to 2, and WizardTemplateType holds a TagType.
 */
using System;
using System.Collections.Generic;

namespace Caldeno.Models
{
    public class WizardModel : BaseItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Index { get; set; }
        bool _isCurrent;
        public bool IsCurrent 
        { 
            get 
            {
                return _isCurrent;
            }
            set 
            {
                SetProperty(ref _isCurrent, value, nameof(IsCurrent), null);
            }
        }
        public int Columns { get; set; } = 2;
        public TagType WizardTemplateType { get; set; }
        public List<WizardItemModel> Items { get; set; }
    }
}
