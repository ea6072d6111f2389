/*
 * A question that holds its Answer options and an IsUniqueAnswer flag; nothing here enforces a
 * single selection.
 */
using System.Collections.Generic;

namespace Caldeno.Models.MyTastes
{
    public class Question : BaseItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public bool IsUniqueAnswer { get; set; }
        public List<Answer> Answers { get; set; }
    }
}
