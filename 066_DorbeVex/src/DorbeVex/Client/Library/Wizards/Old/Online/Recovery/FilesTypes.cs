/*
 * Fills a combo box with file extensions read from the registry's classes root, each one paired
 * with the description of its registered file type. GetFileTypesArrayList keeps only the
 * extensions whose description lookup succeeds, then sorts them. FillComboBoxByFilesTypes puts an
 * all-files entry first, then a fixed set of office and mail extensions, then all the rest.
 */
using System;
using System.Windows.Forms;
using DorbeVex.Common;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.Core;
using Microsoft.Win32;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	public sealed class FilesTypes
	{		
		public static void FillComboBoxByFilesTypes(SilentComboBox comboBox)
		{
            comboBox.Items.Clear();
            // j is the next insert position after the all-files entry. Each listed extension goes
            // in at j and pushes later items down, so the listed ones stay in sorted order at the
            // top; for example, .doc then .docx land at 1 and 2.
            int j = 1;
			comboBox.Items.Add(new FileTypeWrapper(".*", DorbeVex.Common.Resources.Global_AllFilesAndFolders));
            System.Collections.ArrayList arr = GetFileTypesArrayList();
            for (int i = 0; i < arr.Count; i++)
            {
                FileTypeWrapper typeWrapper = (FileTypeWrapper)arr[i];
                if (typeWrapper.FileExt == ".doc" || typeWrapper.FileExt == ".docx" || typeWrapper.FileExt == ".xls" || typeWrapper.FileExt == ".xlsx" || typeWrapper.FileExt == ".ppt" || typeWrapper.FileExt == ".pptx" || typeWrapper.FileExt == ".eml" || typeWrapper.FileExt == ".pst")
                {
                    comboBox.Items.Insert(j++, typeWrapper);
                    continue;
                }
                comboBox.Items.Add(typeWrapper);
            }
            // Selects the all-files entry at index 0.
            comboBox.SelectedItem = comboBox.Items[0];
            comboBox.SelectedIndex = 0;
		}
		
		private static System.Collections.ArrayList GetFileTypesArrayList()
		{
			System.Collections.ArrayList arr = new System.Collections.ArrayList();
			try
			{
                RegistryKey reg = Registry.ClassesRoot;
                string pValue = string.Empty;
                string[] subKeyNames = reg.GetSubKeyNames();
                foreach (string sb in subKeyNames)
                {
                    // Only subkey names that start with a dot are treated as extensions.
                    if (sb.StartsWith(".") && !sb.Equals(pValue))
                    {
                        string fileTypeDescription = GetFileTypeDescription(sb);
                        // Extensions without a resolvable description are dropped, because
                        // GetFileTypeDescription returns the undefined text whenever any lookup
                        // step fails.
                        if (fileTypeDescription != DorbeVex.Common.Resources.Global_UndefinedFileType)
                        {
                            arr.Add(new FileTypeWrapper(sb, fileTypeDescription));
                        }
                    }
                }

			}
			catch (Exception ex)
			{
				// If reading the registry fails, the error is logged and whatever was collected so
				// far is still sorted and returned.
				SysLog.Error(ex);
			}
            arr.Sort();
            return arr;
		}
        
		private static string GetFileTypeDescription(string extension)
		{
            // Two-step lookup: the extension key's default value names a second key, and that
            // key's default value is the description. For example, .x with default x.file, and
            // x.file with default "X File", gives "X File". Any missing key or value returns the
            // undefined text.
            string res = DorbeVex.Common.Resources.Global_UndefinedFileType;
            try
            {
                RegistryKey reg = Registry.ClassesRoot;
                RegistryKey rk0 = reg.OpenSubKey(extension);
                if (rk0 == null)
                    return res;

                object ob = rk0.GetValue("");
                
                if (ob == null)
                    return res;

                string key2 = ob.ToString();
                rk0 = reg.OpenSubKey(key2);
                if (rk0 == null)
                    return res;

                ob = rk0.GetValue("");
                if (ob == null)
                    return res;

                res = ob.ToString();
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Error at FileTypeDescription()");
            }
			return res;
		}

	}
}
