/*
 * Carries a draft's renewable choice: its type, the block count as a string plus display text, and
 * whether terms were accepted.
 */
namespace DALSALIN.Mobile.Models
{
    public class DraftApplicationRenewable
    {
        public string RenewableType { get; set; } 

        public string RenewableBlocks { get; set; }

        public string RenewableBlocksText { get; set; }

        public bool RenewableTandCAccepted { get; set; }
    }
}
