/*
 * Declares file access for statements kept under per-token folders: path lookup, an existence
 * check and deletion.
 */
namespace DALSALIN.Mobile.Interfaces
{
    public interface IFileHelper
    {
        string GetStatementsPath(string statmentTokenFolderName, string filename);
        bool IsStatementTokenDirectoryExists(string statmentTokenFolderName);

        void DeleteStatementDirectory();
    }
}
