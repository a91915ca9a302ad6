/*
 * Declares access to a project: its file name and folder, its notes, and saving either in place or
 * under a new file name.
 */
using System.Windows.Forms;

namespace BRASATEC.Application
{
    public interface IProject
    {
        string GetProjectFileName();
        string GetProjectPath();
        string GetNotes();
        bool SetNotes(string strNotes);
        DialogResult Save(IInterfaceRequest request = null);
        bool SaveAs(string strNewProjectFile);
    }
}
