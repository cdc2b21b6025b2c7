/*
 * Statement record that keeps every date and document id as a string, plus its amount and a type
 * text.
 */
namespace DALSALIN.Mobile.Models
{
    public class StatementMS
    {
        public double statementAmount { get; set; }
        public string statementDocumentId { get; set; }
        public string insertDocumentId { get; set; }
        public string dueDate { get; set; }
        public string sentDate { get; set; }
        public string statementDate { get; set; }
        public string type { get; set; }
    }
}
