/*
 * Stores and reads a label editor's data in a SQLite file: settings and receipt text as fixed-id
 * rows of InnerData, labels in Sticks with their placed elements in StickElements, and monochrome
 * logos in Logotypes. One lazily created instance exposes typed read and update methods. All of
 * them go through the private ExecuteDataTable, ExecuteScalar and ExecuteNonQuery helpers. Those
 * helpers open a short-lived connection per call unless a transaction is open, in which case they
 * reuse the static transaction connection. Multi-statement operations therefore call
 * TransactionStart, run their statements, and finish with TransactionCommit or, on any exception,
 * TransactionRollback before rethrowing. New ids come from advancing the table's SQLITE_SEQUENCE
 * row before the insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using StickEditor.Classes;

namespace StickEditor.Data
{
	/// <summary>
	/// Reach it through Instance. The transaction fields are static, so only one transaction can be
	/// in progress at a time; a second TransactionStart before the first ends replaces the shared
	/// connection fields.
	/// </summary>
	public class DataLayer
	{
		#region Данные

		/// <summary>
		/// Lock object used only for the double-checked creation in Instance.
		/// </summary>
		private static readonly object SyncRoot = new object();

		/// <summary>
		/// Non-null only between TransactionStart and DisposeTransaction; the helpers test it to
		/// decide between this connection and a fresh per-call one.
		/// </summary>
		private static SQLiteConnection _transactionConnection;
		/// <summary>
		/// Transaction begun on _transactionConnection; reset to null together with it.
		/// </summary>
		private static SQLiteTransaction _transaction;

		private static DataLayer _instance;

		#region Синглтон

		private DataLayer()
		{
		}

		public static DataLayer Instance
		{
			get
			{
				// The outer check skips the lock once the instance exists; the inner check stops
				// two threads that both passed the outer check from creating two instances.
				if (_instance == null)
				{
					lock (SyncRoot)
					{
						if (_instance == null)
						{
							_instance = new DataLayer();
						}
					}
				}
				return _instance;
			}
		}

		#endregion синглтон

		#endregion данные

		#region Класс доступа к данным
		#region Настройки

		/// <summary>
		/// Rows are ordered by Id, so each index maps to a fixed id: 0→1 Height, 1→2 Prefix, 2→3
		/// BarcodeId, 3→4 Info1, 4→5 Info2, 5→6 date flag, 6→9 WeightType. If any of the seven rows
		/// is missing, the later indexes shift or run past the end and throw. The date flag is
		/// false only when the stored value prints as "0".
		/// </summary>
		public LiteSettings LiteSettingsGet()
		{
			using (var table = ExecuteDataTable("SELECT RealValue, StringValue FROM InnerData Where Id in (1,2,3,4,5,6,9) order by Id"))
			{
				return new LiteSettings
				{
					Height = Convert.ToInt32(table.Rows[0][0].ToString()),
					Prefix = Convert.ToInt32(table.Rows[1][0].ToString()),
					BarcodeId = Convert.ToInt32(table.Rows[2][0].ToString()),
					Info1 = table.Rows[3][1].ToString(),
					Info2 = table.Rows[4][1].ToString(),
					IsDatePrinting = table.Rows[5][0].ToString() != "0",
					WeightType = Convert.ToInt32(table.Rows[6][0].ToString())
				};
			}
		}

		/// <summary>
		/// Each numeric setter writes RealValue of one fixed InnerData row; the ids match the row
		/// positions read back by LiteSettingsGet (1 Height, 2 Prefix, 3 BarcodeId, 6 date flag, 9
		/// WeightType).
		/// </summary>
		public void LiteHeightUpbate(int par)
		{
			var ht = new Hashtable() { { "par", par }, { "Id", 1 } };
			ExecuteNonQuery("UPDATE InnerData SET RealValue=:par WHERE Id=:Id", ht);
		}

		public void LitePrefixUpdate(int par)
		{
			var ht = new Hashtable() { { "par", par }, { "Id", 2 } };
			ExecuteNonQuery("UPDATE InnerData SET RealValue=:par WHERE Id=:Id", ht);
		}
				
		public void LiteBkTypeUpdate(int par)
		{
			var ht = new Hashtable() { { "par", par }, { "Id", 3 } };
			ExecuteNonQuery("UPDATE InnerData SET RealValue=:par WHERE Id=:Id", ht);
		}

		public void LitePrintDateUpdate(int par)
		{
			var ht = new Hashtable() { { "par", par }, { "Id", 6 } };
			ExecuteNonQuery("UPDATE InnerData SET RealValue=:par WHERE Id=:Id", ht);
		}

		/// <summary>
		/// Text setters write StringValue instead; ids 4 and 5 come back as Info1 and Info2.
		/// </summary>
		public void LitePrintInfo1Update(string par)
		{
			var ht = new Hashtable() { { "par", par }, { "Id", 4 } };
			ExecuteNonQuery("UPDATE InnerData SET StringValue=:par WHERE Id=:Id", ht);
		}
		
		public void LitePrintInfo2Update(string par)
		{
			var ht = new Hashtable() { { "par", par }, { "Id", 5 } };
			ExecuteNonQuery("UPDATE InnerData SET StringValue=:par WHERE Id=:Id", ht);
		}

		public void LiteWeightType(int value)
		{
			var ht = new Hashtable() { { "par", value }, { "Id", 9 } };
			ExecuteNonQuery("UPDATE InnerData SET RealValue=:par WHERE Id=:Id", ht);
		}

		#endregion
		#region Чеки

		/// <summary>
		/// Ids 11–18 come back in order: rows 0–4 are the five header lines (ids 11–15) and rows
		/// 5–7 the three info lines (ids 16–18), the same ids the updaters below write. Fewer than
		/// eight rows makes an index throw.
		/// </summary>
		public Receipt ReceiptSettingsGet()
		{
			using (var table = ExecuteDataTable("SELECT StringValue FROM InnerData Where Id in (11,12,13,14,15,16,17,18) order by Id"))
			{
				return new Receipt(
					table.Rows[0][0].ToString(),
					table.Rows[1][0].ToString(),
					table.Rows[2][0].ToString(),
					table.Rows[3][0].ToString(),
					table.Rows[4][0].ToString(),
					table.Rows[5][0].ToString(),
					table.Rows[6][0].ToString(),
					table.Rows[7][0].ToString(),
					true
					);
			}
		}

		/// <summary>
		/// Shared by the eight updaters below, each of which fixes the id that ReceiptSettingsGet
		/// reads at the matching position.
		/// </summary>
		private void ReceiptUpbateField(int id, string val) {
			var ht = new Hashtable() { { "par", val }, { "Id", id } };
			ExecuteNonQuery("UPDATE InnerData SET StringValue=:par WHERE Id=:Id", ht);
		}
		public void ReceiptUpbateHeader1(string par) => ReceiptUpbateField(11, par);
		public void ReceiptUpbateHeader2(string par) => ReceiptUpbateField(12, par);
		public void ReceiptUpbateHeader3(string par) => ReceiptUpbateField(13, par);
		public void ReceiptUpbateHeader4(string par) => ReceiptUpbateField(14, par);
		public void ReceiptUpbateHeader5(string par) => ReceiptUpbateField(15, par);
		public void ReceiptUpbateInfo1(string par) => ReceiptUpbateField(16, par);
		public void ReceiptUpbateInfo2(string par) => ReceiptUpbateField(17, par);
		public void ReceiptUpbateInfo3(string par) => ReceiptUpbateField(18, par);

		#endregion
		#region Этикетки

		#region Список этикеток

		/// <summary>
		/// Returns only non-library labels.
		/// </summary>
		public ObservableCollection<StickListElement> SticksGet()
		{
			return SticksGet(false);
		}

		/// <summary>
		/// A negative Id marks an unsaved label. It receives the next sequence id, written back to
		/// li before binding, so the inserted row and the caller's object share it. Any other id is
		/// updated in place, and if no such row exists the UPDATE changes nothing.
		/// </summary>
		public void StickUpdateHeader(StickListElement li)
		{
			string query;
			var ht = new Hashtable();

			if (li.Id < 0)
			{
				query = "INSERT INTO Sticks (Id, Description, Height) VALUES(:Id, :Description, :Height)";
				li.Id = GetSeqValue("Sticks");
			}
			else
			{
				query = "UPDATE Sticks set Description = :Description, Height = :Height where Id = :Id";
			}

			ht.Add("Id", li.Id);
			ht.Add("Description", li.Descriptiont);
			ht.Add("Height", li.Height);

			ExecuteNonQuery(query, ht);
		}

		/// <summary>
		/// Ids of zero or below are ignored. Elements are deleted before their label inside one
		/// transaction, so a failure leaves both tables as they were.
		/// </summary>
		public void StickDelete(int id)
		{
			if (id <= 0) return;

			try
			{
				TransactionStart();

				var ht = new Hashtable { { "id", id } };

				var query = "DELETE FROM StickElements where StickElements.StickId=:id";
				ExecuteNonQuery(query, ht);

				query = "DELETE FROM Sticks WHERE Id=:id";
				ExecuteNonQuery(query, ht);

				TransactionCommit();
			}
			catch (Exception)
			{
				TransactionRollback();
				throw;
			}
		}
		#endregion
		#region cgm

		/// <summary>
		/// Lists labels whose Librarian flag matches, excluding every label that has an element
		/// whose ValueCode appears in FiltredElements, the list that StickSetFiltredElements
		/// maintains. SQLite integers arrive as long, hence Convert.ToInt64 before the int cast.
		/// </summary>
		public ObservableCollection<StickListElement> SticksGet(bool fromLibary)
		{
			var list = new ObservableCollection<StickListElement>();

			const string query = "SELECT Id, Description, Height FROM Sticks WHERE ID NOT IN " +
								 "(select DISTINCT StickElements.StickId from StickElements join FiltredElements on FiltredElements.ID = StickElements.ValueCode) " +
								 "AND Librarian=";

			foreach (DataRow row in ExecuteDataTable(query + (fromLibary ? "1" : "0")).Rows)
			{
				var item = new StickListElement(row[1].ToString(), (int)Convert.ToInt64(row[2]), (int)Convert.ToInt64(row[0]));
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Replaces the target label's elements with copies of the source's and copies its Height;
		/// the target's Description is kept. All three statements share one transaction.
		/// </summary>
		public void StickElementsCopy(int toLabel, int fromLabel)
		{
			try
			{
				TransactionStart();

				ExecuteNonQuery("Delete from StickElements Where StickId=" + toLabel);
				ExecuteNonQuery(
					"Insert Into StickElements " +
					"(StickId, X, Y, H, W, Rotated, Data, ValueCode, BarcodeSize) " +
					"Select " + toLabel + ", X, Y, H, W, Rotated, Data, ValueCode, BarcodeSize " +
					"From StickElements Where StickId=" + fromLabel);

				ExecuteNonQuery("Update Sticks Set Height = (Select Height From Sticks Where Id = " + fromLabel +
								") Where id =" + toLabel);

				TransactionCommit();
			}
			catch (Exception)
			{
				TransactionRollback();
				throw;
			}
		}

		#endregion
		#region Операции с этикеткой

		/// <summary>
		/// Rewrites an existing label: it deletes all its elements, updates the header, then
		/// inserts the current elements. A null Elements leaves the label with no elements. The
		/// Sticks row must already exist, or the header update does nothing while the elements are
		/// still inserted.
		/// </summary>
		public void UpdateStick(Stick stick)
		{
			try
			{
				TransactionStart();

				var ht = new Hashtable { { "Id", stick.Id} };

				var query = "DELETE FROM StickElements WHERE StickId = :Id";
				ExecuteNonQuery(query, ht);

				ht.Add("Description", stick.Descriptiont);
				ht.Add("Height", stick.Height);

				query = "UPDATE Sticks SET Description=:Description, Height=:Height  WHERE Id=:Id";
				ExecuteNonQuery(query, ht);

				// Dropping Id, Description and Height leaves only the insert's parameters. The
				// indexer assignments then overwrite the same keys on each pass, so each insert
				// binds only the current element.
				ht.Clear();

				ht.Add("StickId", stick.Id);

				query =
					  "INSERT INTO StickElements (StickId,X,Y,W,H,Rotated,Data,ValueCode, BarcodeSize)" +
					  " VALUES (:StickId,:X,:Y,:W,:H,:Rotated,:Data,:ValueCode,:BarcodeSize)";

				if (stick.Elements != null)
				{
					foreach (var el in stick.Elements)
					{
						ht["X"] = el.X;
						ht["Y"] = el.Y;
						ht["W"] = el.W;
						ht["H"] = el.H;
						// The bool is read back by StickElementsFill, which treats only a stored
						// value printing as "1" as true.
						ht["Rotated"] = el.PrintVerticaly;
						ht["Data"] = el.Data;
						ht["ValueCode"] = el.ElementTypeId;
						ht["BarcodeSize"] = el.BarcodeSize;
						ExecuteNonQuery(query, ht);
					}
				}

				TransactionCommit();
			}
			catch (Exception)
			{
				TransactionRollback();
				throw;
			}
		}

		/// <summary>
		/// Перезаписывает этикетку с определенным Id если существует 
		/// либо создает новую
		/// </summary>
		/// <param name="stick"></param>
		public void CreateOrUpdateStick(Stick stick)
		{
			// Unlike UpdateStick, this deletes and re-inserts the Sticks row, so it works whether
			// or not the id exists. The given id is kept, not drawn from the sequence. Sticks
			// columns this insert does not name are not copied from the deleted row.
			try
			{
				TransactionStart();

				var ht = new Hashtable { { "Id", stick.Id } };

				var query = "DELETE FROM StickElements WHERE StickId = :Id";
				ExecuteNonQuery(query, ht);

				query = "DELETE FROM Sticks WHERE Id = :Id";
				ExecuteNonQuery(query, ht);


				ht.Add("Description", stick.Descriptiont);
				ht.Add("Height", stick.Height);

				query = "INSERT INTO Sticks (Id, Description, Height) VALUES(:Id, :Description, :Height)";
				ExecuteNonQuery(query, ht);

				ht.Clear();

				ht.Add("StickId", stick.Id);

				query =
					  "INSERT INTO StickElements (StickId,X,Y,W,H,Rotated,Data,ValueCode, BarcodeSize)" +
					  " VALUES (:StickId,:X,:Y,:W,:H,:Rotated,:Data,:ValueCode,:BarcodeSize)";

				if (stick.Elements != null)
				{
					foreach (var el in stick.Elements)
					{
						ht["X"] = el.X;
						ht["Y"] = el.Y;
						ht["W"] = el.W;
						ht["H"] = el.H;
						ht["Rotated"] = el.PrintVerticaly;
						ht["Data"] = el.Data;
						ht["ValueCode"] = el.ElementTypeId;
						ht["BarcodeSize"] = el.BarcodeSize;
						ExecuteNonQuery(query, ht);
					}
				}

				TransactionCommit();
			}
			catch (Exception)
			{
				TransactionRollback();
				throw;
			}
		}

		/// <summary>
		/// Both reads share one transaction so elements and header come from the same state. An
		/// unknown id still returns a Stick with that Id, no elements and untouched header fields.
		/// </summary>
		public Stick StickGet(int stickId)
		{
			try
			{
				TransactionStart();

				var res = new Stick { Id = stickId };
				StickElementsFill(res);
				StickHeaderFill(res);

				TransactionCommit();

				return res;
			}
			catch (Exception)
			{
				TransactionRollback();
				throw;
			}
		}

		private void StickHeaderFill(Stick stick) 
		{
			var ht = new Hashtable { { "StickId", stick.Id } };
			var dt = ExecuteDataTable("SELECT Description, Height FROM Sticks WHERE Id=:StickId", ht);

			// Without a row, Description and Height keep whatever the Stick was constructed with.
			if (dt.Rows.Count > 0)
			{
				stick.Descriptiont = dt.Rows[0]["Description"].ToString();
				stick.Height = Convert.ToInt32(dt.Rows[0]["Height"]);
			}
		}

		private void StickElementsFill(Stick stick)
		{
			var ht = new Hashtable { { "Id", stick.Id } };

			var query = "SELECT X,Y,W,H,Rotated,Data,ValueCode,BarcodeSize FROM StickElements WHERE StickId=:Id";
			var dt = ExecuteDataTable(query, ht);

			foreach (DataRow row in dt.Rows)
			{
				var li = new LabelElement
				{
					H = Convert.ToInt32(row["H"]),
					Y = Convert.ToInt32(row["Y"]),
					X = Convert.ToInt32(row["X"]),
					W = Convert.ToInt32(row["W"]),
					Data = row["Data"].ToString(),
					PrintVerticaly = row["Rotated"].ToString() == "1",
					ElementTypeId = Convert.ToInt32(row["ValueCode"]),
					BarcodeSize = Convert.ToInt32(row["BarcodeSize"])
				};
				// Relies on a newly constructed Stick having a non-null Elements collection.
				stick.Elements.Add(li);
			}
		}

		public void StickUpdateName(int id, string name)
		{
			var ht = new Hashtable { { "Id", id }, { "Description", name } };

			ExecuteNonQuery("UPDATE Sticks set Description = :Description where Id = :Id", ht);
		}

		/// <summary>
		/// The height arrives as a string and is bound as given.
		/// </summary>
		public void StickUpdateHeight(int id, string height)
		{
			var ht = new Hashtable { { "Id", id }, { "Height", height } };

			ExecuteNonQuery("UPDATE Sticks set Height = :Height where Id = :Id", ht);
		}


		/// <summary>
		/// Replaces the whole FiltredElements table in one transaction. For [5, 7] the statement is
		/// "insert into FiltredElements SELECT -1 as ID UNION ALL SELECT 5 UNION ALL SELECT 7",
		/// inserting -1, 5 and 7. The leading -1 branch lets every id start with UNION ALL. An
		/// empty list leaves the table empty.
		/// </summary>
		public void StickSetFiltredElements(List<int> elements)
		{
			try
			{
				TransactionStart();
				ExecuteNonQuery("DELETE FROM FiltredElements");

				if (elements.Count > 0)
				{
					var query = new StringBuilder();
					query.Append("insert into FiltredElements SELECT -1 as ID ");

					foreach (var el in elements)
					{
						query.AppendFormat("UNION ALL SELECT {0} ", el);
					}

					ExecuteNonQuery(query.ToString());
				}
				TransactionCommit();
			}
			catch (Exception)
			{
				TransactionRollback();
				throw;
			}
		}

		/// <summary>
		/// Each call advances the Sticks sequence, even if the id is never used.
		/// </summary>
		public int GetNewIdFromStick()
		{
			return GetSeqValue("Sticks");
		}
		#endregion
		#endregion
		#region Изображения

		/// <summary>
		/// Raised only by LogoImageUpdate after a successful save; library imports and deletes do
		/// not raise it.
		/// </summary>
		public event EventHandler<LogoImageEventArgs> LogoImageChangeSaved;
		private void LogoImageChangedInvoke(LogoImage logoImage) => 
				LogoImageChangeSaved?.Invoke(this, new LogoImageEventArgs { NewLogoImage = logoImage });
		
		public ObservableCollection<LogoImage> LogoImagesGet(bool fromLib)
		{
			var list = new ObservableCollection<LogoImage>();

			var ht = new Hashtable { { "Labrian", fromLib ? "1" : "0" } };

			// BitArray(byte[]) expands each stored byte into eight bits, so a 16-byte blob becomes
			// 128 bits. Width and Height come from their own columns.
			foreach (LogoImage item in ExecuteDataTable("SELECT Id, Description, Data, Width, Height FROM Logotypes WHERE Labrian=:Labrian Order by Id ", ht).Rows.Cast<DataRow>().Select(row => new LogoImage(new BitArray((byte[])row["Data"]), Convert.ToInt32(row["Width"]), Convert.ToInt32(row["Height"]), row["Description"].ToString()) { Id = (int)Convert.ToInt64(row[0])} ))
			{
				list.Add(item);
			}

			return list;
		}

		public void LogoImageUpdateName(int id, string name)
		{
			var ht = new Hashtable { { "Id", id }, { "Description", name } };

			ExecuteNonQuery("UPDATE Logotypes set Description = :Description where Id = :Id", ht);
		}

		/// <summary>
		/// A null Id marks a new logo, which takes the next Logotypes sequence id before the
		/// insert; otherwise the row is overwritten. The image is stored packed, with its hash and
		/// size.
		/// </summary>
		public void LogoImageUpdate(LogoImage logoImage)
		{
			string query;
			var ht = new Hashtable();

			if (logoImage.Id == null)
			{
				query = "INSERT INTO Logotypes (Id, Description, Data, Hash, Width, Height) VALUES(:Id, :Description, :Data, :Hash, :Width, :Height)";
				logoImage.Id = GetSeqValue("Logotypes");
			}
			else
			{
				query = "UPDATE Logotypes set Description = :Description, Data = :Data, Hash=:Hash, Width=:Width, Height=:Height where Id = :Id";
			}

			ht.Add("Id", logoImage.Id);
			ht.Add("Description", logoImage.Description);
			ht.Add("Data", logoImage.GetPackedBits());
			ht.Add("Hash", logoImage.Hash);
			ht.Add("Width", logoImage.ImageW);
			ht.Add("Height", logoImage.ImageH);

			ExecuteNonQuery(query, ht);
			// Change tracking is cleared and the event raised only after the write succeeded; an
			// exception skips both.
			logoImage.ClearChanges();

			LogoImageChangedInvoke(logoImage);
		}

		/// <summary>
		/// The description is the second space-separated token of the file name after removing
		/// ".png". For example "03 Apple.png" gives "Apple". A name with no space makes the [1]
		/// index throw. The row is flagged Labrian = 1. The _libImages cache is not updated.
		/// </summary>
		public void addNewLogoImageFromLabrian(string patch)
		{
			var filename = Path.GetFileName(patch);
			filename = filename.Replace(".png", "");
			filename = filename.Split(' ')[1];

			var logoImage = new LogoImage(patch, filename);
			var ht = new Hashtable();
			var query = "INSERT INTO Logotypes (Id, Description, Data, Hash, Width, Height, Labrian) VALUES(:Id, :Description, :Data, :Hash, :Width, :Height, 1)";

			logoImage.Id = GetSeqValue("Logotypes");
			ht.Add("Id", logoImage.Id);
			ht.Add("Description", logoImage.Description);
			ht.Add("Data", logoImage.GetPackedBits());
			ht.Add("Hash", logoImage.Hash);
			ht.Add("Width", logoImage.ImageW);
			ht.Add("Height", logoImage.ImageH);

			ExecuteNonQuery(query, ht);
		}

		/// <summary>
		/// Refuses when any element with ValueCode 75 holds this id in Data, the same link
		/// DbOnClose uses. In that case it shows a warning and returns without throwing.
		/// </summary>
		public void LogoImageDelete(int? id)
		{
			if (id == null) return;

			const string query = "SELECT count(*) FROM STICKElements WHERE VALUECODE IN (75) AND DATA = ";

			if (ExecuteScalar(query + id.ToString()).ToString()!="0")
			{
				MessageBox.Show(Translate.Value("LogoImagesCantDelete"), Translate.Value("Warning1"), MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			var ht = new Hashtable { { "id", id } };
			ExecuteNonQuery("DELETE FROM Logotypes WHERE Id=:id", ht);
		}

		/// <summary>
		/// Never returns null. A null or unknown id yields a blank 128×64 image with an empty
		/// description and no Id.
		/// </summary>
		public LogoImage LogoImageGetOrDefault(int? id)
		{
			if (id != null)
			{
				var dt = ExecuteDataTable("SELECT Id, Description, Data, Height, Width FROM Logotypes where id=:id", new Hashtable { { "id", id } });

				if (dt.Rows.Count > 0)
				{
					return new LogoImage(new BitArray((byte[])dt.Rows[0][2]), Convert.ToInt32(dt.Rows[0]["Width"]),
						Convert.ToInt32(dt.Rows[0]["Height"]), dt.Rows[0][1].ToString())
					{ Id = (int)Convert.ToInt64(dt.Rows[0][0]) };
				}
			}

			return new LogoImage(128, 64, "");
		}

		/// <summary>
		/// Returns null when no row has the hash, and the first row when several do.
		/// </summary>
		public LogoImage LogoImageGetFromHash(string hash)
		{
			var ht = new Hashtable { { "hash", hash } };
			var dt = ExecuteDataTable("SELECT Id, Description, Data, Height, Width FROM Logotypes where Hash=:hash", ht);

			if (dt.Rows.Count > 0)
			{
				return new LogoImage(new BitArray((byte[])dt.Rows[0][2]), Convert.ToInt32(dt.Rows[0]["Width"]),
					Convert.ToInt32(dt.Rows[0]["Height"]), dt.Rows[0][1].ToString())
				{ Id = (int)Convert.ToInt64(dt.Rows[0][0]) };
			}

			return null;
		}

		/// <summary>
		/// Returns the packed blob unexpanded, unlike the LogoImage readers. A null or unknown id
		/// gives an empty array with width and height 0.
		/// </summary>
		public byte[] LogoImageGetBytes(int? id, out int width, out int height)
		{
			width = 0;
			height = 0;

			if (id != null)
			{
				var dt = ExecuteDataTable("SELECT Data, Width, Height FROM Logotypes where id=:id", new Hashtable { { "id", id } });

				if (dt.Rows.Count > 0)
				{
					width = Convert.ToInt32(dt.Rows[0]["Width"]);
					height = Convert.ToInt32(dt.Rows[0]["Height"]);
					return (byte[])dt.Rows[0][0];
				}
			}

			return new byte[0];
		}

		public string LogoImageGetHash(int? id)
		{
			// A null id binds NULL, and "id = NULL" matches no row in SQL, so the result is an
			// empty string.
			var dt = ExecuteDataTable("SELECT Hash FROM Logotypes where id=:id", new Hashtable { { "id", id } });

			if (dt.Rows.Count > 0)
			{
				return (string)dt.Rows[0][0];
			}

			return string.Empty;
		}

		public List<ListElement> LogoListGetComboboxList()
		{
			// Includes both library and non-library logos.
			return ExecuteDataTable("SELECT Id, Description FROM Logotypes").Rows.Cast<DataRow>().Select(row => new ListElement
			{
				DisplayValue = row[1].ToString(),
				SelectedValue = (int)Convert.ToInt64(row[0])
			}).ToList();
		}
		#endregion
		#region Базовый доступ к данным

		/// <summary>
		/// Checks the file at fileName on its own connection rather than Settings.BaseName.
		/// InnerData row 10 must hold the expected marker string; a failing query or a different
		/// value raises DLUnsupportedDB. Files lacking StickElements.BarcodeSize get the column,
		/// defaulting to 1, which element reads and writes require.
		/// </summary>
		public void TestDb(string fileName)
		{
			using (var conn = GetConnection(fileName))
			{
				conn.Open();
				if (conn.State == ConnectionState.Open)
				{
					var command = GetCommand(conn, "Select innerData.StringValue from innerData where innerData.Id=10", null);

					string info;

					try 
					{
						info = command.ExecuteScalar() as string;
					}
					catch
					{
						throw new Exception(Translate.Value("DLUnsupportedDB"));
					}
					
					if (info != "4c21e10e-65db-45dc-b461-e8d6d4aaf680")
					{
						throw new Exception(Translate.Value("DLUnsupportedDB"));
					}


					var includeProperty = true;

					command = GetCommand(conn, "PRAGMA table_info(StickElements)", null);
					var reader = command.ExecuteReader();
					while (reader.Read())
					{
						if (reader["name"].ToString() == "BarcodeSize")
						{
							includeProperty = false;
						}
					}
					reader.Close();

					if (includeProperty)
					{
						// Passing conn makes the ALTER run on the tested file instead of opening
						// Settings.BaseName.
						ExecuteNonQuery("ALTER TABLE StickElements ADD COLUMN BarcodeSize INTEGER NOT NULL DEFAULT 1", null, conn);
					}
				}
				else
				{
					throw new Exception(Translate.Value("DLCantConnect"));
				}
			}

		}

		/// <summary>
		/// Creates the template database at path from the shipped script (Data/Sticks.sql) when no
		/// file is there.
		/// </summary>
		public static void CreateDatabaseIfMissing(string path)
		{
			// An existing file is left as is, whatever it contains. The connection string omits
			// FailIfMissing, so Open creates the file. The whole embedded script runs as one
			// command inside one transaction.
			if (File.Exists(path)) return;

			string script;
			using (var stream = typeof(DataLayer).Assembly.GetManifestResourceStream("StickEditor.Data.Sticks.sql"))
			using (var reader = new StreamReader(stream))
			{
				script = reader.ReadToEnd();
			}

			using (var conn = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path, Version = 3 }.ConnectionString))
			{
				conn.Open();
				using (var transaction = conn.BeginTransaction())
				using (var command = conn.CreateCommand())
				{
					command.CommandText = script;
					command.ExecuteNonQuery();
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Deletes non-library logos that no element references: the left join finds no
		/// StickElements row with ValueCode 75 and Data equal to the logo id. REINDEX and VACUUM
		/// then run, each on its own connection outside any transaction, which VACUUM requires.
		/// </summary>
		public void DbOnClose()
		{
			ExecuteNonQuery(
				"Delete from logotypes where id in(select logotypes.id from logotypes " +

                "left join stickElements on stickElements.ValueCode = 75 and stickElements.Data = logotypes.id" +
                " where logotypes.Labrian = 0 and stickElements.StickId is null)");

			ExecuteNonQuery("REINDEX");
			ExecuteNonQuery("vacuum");
		}

        /// <summary>
        /// Library logo ids as strings, loaded on the first LogoImageIsInLib call and not refreshed
        /// afterwards.
        /// </summary>
        List<string> _libImages;
        /// <summary>
        /// p is compared as text with the id's ToString form, e.g. "12".
        /// </summary>
        internal bool LogoImageIsInLib(string p) {
			if (_libImages == null)
			{
				_libImages = new List<string>();
				var ht = new Hashtable { { "Labrian", "1" } };

				foreach (DataRow row in ExecuteDataTable("SELECT Id FROM Logotypes WHERE Labrian=:Labrian Order by Id ", ht).Rows.Cast<DataRow>().Where(_ => _libImages != null))
				{
					_libImages.Add(row[0].ToString());
				}
			}

			return _libImages.Contains(p);
		}

		/// <summary>
		/// FailIfMissing makes Open throw on a missing path instead of creating an empty database.
		/// </summary>
		private static SQLiteConnection GetConnection(string basePath)
		{
			var sqLiteConnectionStringBuilder = new SQLiteConnectionStringBuilder
			{
				FailIfMissing = true, 
				DataSource = basePath, 
				Version = 3,
				DefaultTimeout = 500
			};

			return new SQLiteConnection(sqLiteConnectionStringBuilder.ConnectionString);
		}

		private static SQLiteConnection GetConnection()
		{
			return GetConnection(Settings.BaseName);
		}

		/// <summary>
		/// Every caller pairs this with TransactionCommit or TransactionRollback on all paths;
		/// until then, every helper call runs on this connection.
		/// </summary>
		private static void TransactionStart()
		{
			_transactionConnection = GetConnection();
			_transactionConnection.Open();
			_transaction = _transactionConnection.BeginTransaction();
		}

		/// <summary>
		/// After release the helpers return to per-call connections.
		/// </summary>
		private static void TransactionCommit()
		{
			_transaction.Commit();
			DisposeTransaction();
		}

		private static void TransactionRollback()
		{
			// The caller rethrows its own error, so a failing rollback (none was begun when the
			// open failed) is not reported; the connection is released either way.
			try
			{
				_transaction.Rollback();
			}
			catch
			{
			}
			finally
			{
				DisposeTransaction();
			}
		}

		/// <summary>
		/// Both fields are reset to null, which is what the helpers test. _transaction may already
		/// be null when BeginTransaction failed, hence the null-conditional.
		/// </summary>
		private static void DisposeTransaction()
		{
			_transactionConnection.Close();
			_transaction?.Dispose();
			_transactionConnection.Dispose();
			_transaction = null;
			_transactionConnection = null;
		}

		/// <summary>
		/// Inside a transaction, queries must see its uncommitted writes, so they use the shared
		/// connection.
		/// </summary>
		private DataTable ExecuteDataTable(string sql, Hashtable par = null)
		{
			if (_transactionConnection == null)
			{
				using (var conn = GetConnection())
				{
					conn.Open();
					return ExecuteDataTable(sql, par, conn);
				}
			}

			return ExecuteDataTable(sql, par, _transactionConnection);
		}

		/// <summary>
		/// Copies the reader into a DataTable. A column whose field type is unknown falls back to
		/// string. The reader is disposed at the end of the method.
		/// </summary>
		private DataTable ExecuteDataTable(string sql, Hashtable par, SQLiteConnection conn)
		{
			using var reader = GetCommand(conn, sql, par).ExecuteReader();
			var columnsCount = reader.FieldCount;

			var res = new DataTable();
			for (var i = 0; i < columnsCount; i++)
			{
				res.Columns.Add(reader.GetName(i), reader.GetFieldType(i) ?? string.Empty.GetType());
			}


			while (reader.Read())
			{
				var arr = new object[columnsCount];
				for (var i = 0; i < columnsCount; i++)
				{
					arr[i] = reader[i];
				}
				res.Rows.Add(arr);
			}

			return res;
		}

		/// <summary>
		/// Hashtable keys are added without the ':' prefix the SQL placeholders carry. A null par
		/// binds nothing, for statements that contain only literals.
		/// </summary>
		private SQLiteCommand GetCommand(SQLiteConnection conn, string sql, Hashtable par)
		{
			var command = conn.CreateCommand();
			command.CommandText = sql;
			if (par != null)
			{
				foreach (DictionaryEntry p in par)
				{
					command.Parameters.AddWithValue(p.Key.ToString(), p.Value);
				}
			}

			return command;
		}

		/// <summary>
		/// Same routing as ExecuteDataTable.
		/// </summary>
		private object ExecuteScalar(string sql, Hashtable par = null)
		{
			if (_transactionConnection == null)
			{
				using (var conn = GetConnection())
				{
					conn.Open();
					return ExecuteScalar(sql, par, conn);
				}
			}
			return ExecuteScalar(sql, par, _transactionConnection);
		}

		/// <summary>
		/// Выполняет SQL команду с параметрами (при наличии)
		/// Возвращает первый столбец первой строки результирующей таблицы
		/// </summary>
		/// <param name="sql"> команда SQL </param>
		/// <param name="par">Параметры по имени (при наличии)</param>
		/// <param name="conn">соединение</param>
		/// <returns></returns>
		private object ExecuteScalar(string sql, Hashtable par, SQLiteConnection conn)
		{
			// получение результата запроса
			return GetCommand(conn, sql, par).ExecuteScalar();
		}


		/// <summary>
		/// Same routing: the shared transaction connection when one is open, otherwise a connection
		/// opened and closed for this statement.
		/// </summary>
		private void ExecuteNonQuery(string sql, Hashtable par = null)
		{
			if (_transactionConnection == null)
			{
				using (var conn = GetConnection())
				{
					conn.Open();
					ExecuteNonQuery(sql, par, conn);
				}
			}
			else
			{
				ExecuteNonQuery(sql, par, _transactionConnection);
			}
		}
		private void ExecuteNonQuery(string sql, Hashtable par, SQLiteConnection conn)
		{
			GetCommand(conn, sql, par).ExecuteNonQuery();
		}

		/// <summary>
		/// Increments the table's seq and reads the new value in one command, so seq 41 becomes 42
		/// and 42 is returned. Inside a transaction the increment rolls back with it. With no
		/// SQLITE_SEQUENCE row for the table, the SELECT returns nothing and Convert.ToInt64(null)
		/// yields 0.
		/// </summary>
		private int GetSeqValue(string tableName)
		{

			return (int)Convert.ToInt64(ExecuteScalar(@"UPDATE SQLITE_SEQUENCE SET seq=seq+1 WHERE name = '" + tableName + @"'; 
                                                SELECT seq FROM SQLITE_SEQUENCE where name = '" + tableName + @"'"));
		}
		#endregion
		#endregion
	}
}
