/*
 * Pairs a folder name with a size, where -1 marks an unknown size: Size throws for it and
 * SizeIsNull reports it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DorbeVex.Client.Library.Core
{
	public struct FolderSize
	{
		readonly string ms_Name;
		readonly long m_Size;

		public FolderSize( string folderName, long size )
		{
			ms_Name = folderName;
			m_Size = size;
		}

		public FolderSize( string folderName )
		{
			ms_Name = folderName;
			m_Size = -1;
		}

		public string FolderName
		{
			get { return ms_Name; }
		}

		public long Size
		{
			get
			{
				// Check SizeIsNull first; passing -1 to the two-argument constructor also counts
				// as unknown.
				if ( m_Size == -1 )
				{
					throw new NullReferenceException();
				}
				return m_Size;
			}
		}

		public bool SizeIsNull 
		{
			get
			{
				return m_Size == -1;
			}
		}
	}
}
