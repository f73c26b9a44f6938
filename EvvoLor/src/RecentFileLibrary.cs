/*
 * Keeps a recent-file list for each of three kinds of file and stores each list as an XML file
 * under the local application data folder. The constructor creates the folders and writes an empty
 * file for each one that is missing. It then calls Load, which reads all three files back into
 * DataSet. Callers change the lists through Add, Remove or the indexer, and Save writes them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace EvvoLor {
	public enum FileType {
		SOURCE,
		GRAPHIC,
		TEXT,
		LAST
	}

	public class RecentFileLibrary : IDisposable {
		[Serializable]
		[XmlRoot("RecentFileList")]
		public class RecentFileList : List<string>{
			/// <summary>
			/// XmlSerializer needs this public parameterless constructor to build the list when
			/// reading.
			/// </summary>
			public RecentFileList() { }
		}

		protected Dictionary<FileType, RecentFileList> DataSet = new Dictionary<FileType, RecentFileList>();
		protected const int MaxFileCount = 5;
		/// <summary>
		/// Next slot to overwrite once a list of that kind is full. There is one counter per kind,
		/// and each starts at 0 for every instance.
		/// </summary>
		protected int SourceIndex = 0, GraphicIndex = 0, TextIndex = 0;

		#region Initialization
		public RecentFileLibrary() {
			DataSet.Add(FileType.SOURCE, new RecentFileList());
			DataSet.Add(FileType.GRAPHIC, new RecentFileList());
			DataSet.Add(FileType.TEXT, new RecentFileList());

			string m_localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (!Directory.Exists(m_localAppData + "\\FirebirdGraphics")) {
				Directory.CreateDirectory(m_localAppData + "\\FirebirdGraphics");
			}

			if (!Directory.Exists(m_localAppData + "\\FirebirdGraphics\\RecentFiles")) {
				Directory.CreateDirectory(m_localAppData + "\\FirebirdGraphics\\RecentFiles");
			}

			// Only missing files are written, as empty lists, so that Load can open all three
			// without a file-not-found error.
			if (!File.Exists(m_localAppData + "\\FirebirdGraphics\\RecentFiles\\SourceFiles.xml")) {
				Save(FileType.SOURCE);
			}

			if (!File.Exists(m_localAppData + "\\FirebirdGraphics\\RecentFiles\\GraphicFiles.xml")) {
				Save(FileType.GRAPHIC);
			}

			if (!File.Exists(m_localAppData + "\\FirebirdGraphics\\RecentFiles\\BrailleFiles.xml")) {
				Save(FileType.TEXT);
			}
			
			Load();
		}
		#endregion

		#region File manipulation
		/// <summary>
		/// A path already present is ignored. A list with fewer than 5 entries gets the path
		/// appended. A full list has slot counter % 5 overwritten, so successive adds to a full
		/// SOURCE list replace entries 0, 1, 2, 3, 4, then 0 again.
		/// </summary>
		public void Add(string a_file_name, FileType a_file_type) {
			if (!DataSet[a_file_type].Contains(a_file_name)) {
				if (DataSet[a_file_type].Count >= RecentFileLibrary.MaxFileCount) {
					switch (a_file_type) {
						case FileType.SOURCE:
							DataSet[a_file_type][SourceIndex++ % RecentFileLibrary.MaxFileCount] = a_file_name;
							break;
						case FileType.GRAPHIC:
							DataSet[a_file_type][GraphicIndex++ % RecentFileLibrary.MaxFileCount] = a_file_name;
							break;
						case FileType.TEXT:
							DataSet[a_file_type][TextIndex++ % RecentFileLibrary.MaxFileCount] = a_file_name;
							break;
					}
				} else {
					DataSet[a_file_type].Add(a_file_name);
				}
			}
		}

		public void Remove(string a_display_name) {
			foreach (FileType type in DataSet.Keys) {
				// Walking backwards means RemoveAt only shifts entries that were already checked.
				// Every matching entry in every kind is removed.
				for (int i = DataSet[type].Count - 1; i >= 0; --i) {
					if (DataSet[type][i] == a_display_name) {
						DataSet[type].RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Returns the stored list itself, so changes made through it alter DataSet and reach the
		/// file on the next Save.
		/// </summary>
		public List<string> this[FileType a_file_type] {
			get {
				return DataSet[a_file_type];
			}
		}
		#endregion

		#region File streaming
		protected void Load(FileType a_file_type) {
			StreamReader m_file_stream = null;
			switch (a_file_type) {
				case FileType.SOURCE:
					m_file_stream = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
													 "\\FirebirdGraphics\\RecentFiles\\SourceFiles.xml");
					break;
				case FileType.GRAPHIC:
					m_file_stream = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
													 "\\FirebirdGraphics\\RecentFiles\\GraphicFiles.xml");
					break;
				case FileType.TEXT:
					m_file_stream = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
													 "\\FirebirdGraphics\\RecentFiles\\BrailleFiles.xml");
					break;
			}
			XmlSerializer m_serializer = new XmlSerializer(typeof(RecentFileList));
			DataSet[a_file_type] = (RecentFileList)m_serializer.Deserialize(m_file_stream);
			m_file_stream.Close();
		}
		protected void Load() {
			// Clearing first lets the three Add calls succeed, because Dictionary.Add throws on a
			// key that is already present.
			Dispose();
			DataSet.Add(FileType.SOURCE, new RecentFileList());
			DataSet.Add(FileType.GRAPHIC, new RecentFileList());
			DataSet.Add(FileType.TEXT, new RecentFileList());

			// Each pass indexes a fresh array of the keys, so Load(type) can replace values
			// without an enumerator running over Keys.
			for (int i = DataSet.Keys.Count - 1; i >= 0; --i) {
				Load(DataSet.Keys.ToArray()[i]);
			}
		}

		public void Save() {
			Save(FileType.SOURCE);
			Save(FileType.GRAPHIC);
			Save(FileType.TEXT);
		}
		/// <summary>
		/// StreamWriter creates or overwrites the file, but the RecentFiles folder must already
		/// exist, as the constructor ensures.
		/// </summary>
		protected void Save(FileType a_file_type) {
			StreamWriter m_file_stream = null;
			switch (a_file_type) {
				case FileType.SOURCE:
					m_file_stream = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
													 "\\FirebirdGraphics\\RecentFiles\\SourceFiles.xml");
					break;
				case FileType.GRAPHIC:
					m_file_stream = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
													 "\\FirebirdGraphics\\RecentFiles\\GraphicFiles.xml");
					break;
				case FileType.TEXT:
					m_file_stream = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
													 "\\FirebirdGraphics\\RecentFiles\\BrailleFiles.xml");
					break;
			}
			XmlSerializer m_serializer = new XmlSerializer(typeof(RecentFileList));
			m_serializer.Serialize(m_file_stream, DataSet[a_file_type]);
			m_file_stream.Close();
		}
		#endregion

		public void Dispose() {
			// After clearing, the indexer, Add and Save throw until Load adds the three keys
			// again.
			DataSet.Clear();
		}
	}
}
