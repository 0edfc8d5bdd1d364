/*
 * Loads a single card record into the data entry grid, either from the card's own table or from an
 * external Sql Server or Access table tied to the card by a live link row. The link's detail rows
 * map each card field design id to a column of the external table, and every result set is renamed
 * to Field_<id> columns so LoadControls can fill the grid. When type is empty the record is picked
 * by position, with recordcount as a 1-based index, after optional filtering and sorting.
 * Otherwise the first match of a text search, or the first linked row, is shown. SelectCardRecords
 * supplies the control layout data set.
 */
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows;

namespace MITANIA.FrontEnd.ViewModel
{
	public partial class DataEntryViewModel : ViewModelBase
	{
		/// <summary>
		/// When type is empty, liveLinkRow must be non-null, because its fields are read without a
		/// check. recordcount is a 1-based position where 0 means the last record. Any exception
		/// reaching the outer catch is swallowed, so the grid keeps whatever it showed before.
		/// </summary>
		public void LoadCardRecords(long CardId, string QueryFilter, DataRow liveLinkRow, string type, int recordcount)
		{
			try
			{
				if (type.Equals(string.Empty))
				{
					string connectionString = liveLinkRow["ConnectionString"].ToString();
					string linkedTo = liveLinkRow["LinkedTo"].ToString();
					string liveLinkIdText = liveLinkRow["LiveLinkId"].ToString();
					string tableName = liveLinkRow["TableName"].ToString();
					// Each row maps a card field design id (CardField) to a column name in the
					// external table (DbField). The inner join keeps only fields that still have a
					// Design_Master row.
					DataTable linkFields = ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField  where LiveLinkId = " + liveLinkIdText);
					// Only the column schema of the card table is used here, so its rows are
					// cleared before the table is filled.
					DataTable cardTable = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId.ToString() + " limit 1");
					if (linkedTo == "Sql Server")
					{
						SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
						System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection();
						sqlConnection.ConnectionString = connectionString + ";Connection Timeout=5000";
						try
						{
							sqlConnection.Open();
							if (sqlConnection.State == ConnectionState.Open)
							{
								cardTable.Rows.Clear();
								cardTable.AcceptChanges();
								string dbFields = string.Join(",", (from x in linkFields.AsEnumerable()
								select x["DbField"].ToString()).ToArray<string>());
								// The always-true "1=1" lets every added condition begin with AND.
								// The same text is reused as the outer filter of the row-number
								// query below.
								string whereClause = " WHERE 1=1 ";
								string orderBy = "";
								if (QueryFilter != "")
								{
									// Structured criteria from the advanced search take
									// precedence. In that case QueryFilter only has to be
									// non-empty for them to be applied.
									if (DataEntryViewModel.lstSearch.Count > 0)
									{
										int conditionCount = 0;
										searchcriteria primarySort = null;
										searchcriteria secondSort = null;
										foreach (searchcriteria current in DataEntryViewModel.lstSearch)
										{
											if (current.DbFld == "Primary Sort")
											{
												primarySort = current;
											}
											else
											{
												if (current.DbFld == "Second Sort")
												{
													secondSort = current;
												}
												else
												{
													// All non-sort entries go into one parenthesised
													// group. Each entry after the first is joined by its
													// own Operator text, for example " AND ( Name = 'x'
													// )  OR ( Age > '3' ) )".
													if (conditionCount == 0)
													{
														whereClause += " AND (  ";
													}
													DataRow[] linkRows = linkFields.Select("CardField='" + current.DesignId + "'");
													if (conditionCount > 0)
													{
														whereClause = whereClause + " " + current.Operator + " ";
													}
													if (linkRows.Length > 0)
													{
														// Single quotes in the formatted value are doubled,
														// so O'Brien becomes 'O''Brien'. Every value is sent
														// as a quoted string, whatever its column type.
														whereClause = whereClause + "( " + linkRows[0]["DbField"].ToString() + " " + ReportViewModel.GetOperatorText(current.OperatorString) + " '" + (ReportViewModel.FormatString(current.Search, current.ConditionString) ?? string.Empty).Replace("'", "''") + "' ) ";
													}
													conditionCount++;
												}
											}
										}
										if (conditionCount > 0)
										{
											whereClause += ")";
										}
										if (primarySort != null || secondSort != null)
										{
											orderBy += " ORDER BY ";
											if (primarySort != null)
											{
												DataRow[] linkRows = linkFields.Select("CardField='" + primarySort.DesignId + "'");
												// The sort entry's Operator text follows the mapped
												// column, so the clause becomes "ORDER BY col1
												// <op1>,col2 <op2>" once the trailing comma is cut.
												orderBy = orderBy + linkRows[0]["DbField"].ToString() + " " + primarySort.Operator + ",";
											}
											if (secondSort != null)
											{
												DataRow[] linkRows = linkFields.Select("CardField='" + secondSort.DesignId + "'");
												orderBy = orderBy + linkRows[0]["DbField"].ToString() + " " + secondSort.Operator + ",";
											}
											if (orderBy.EndsWith(","))
											{
												orderBy = orderBy.Remove(orderBy.LastIndexOf(','));
											}
										}
									}
									else
									{
										string[] separator = new string[]
										{
											" "
										};
										// QueryFilter is taken as "<field> <rest>". For "Field_12
										// like '%a%'", filterField is "Field_12" and cardField is
										// "12". The mapped column then replaces the field name: "
										// AND Name  like '%a%'".
										string filterField = QueryFilter.Split(separator, StringSplitOptions.RemoveEmptyEntries)[0];
										string cardField = filterField.Split(new char[]{
											'_'
										})[filterField.Split(new char[]{
											'_'
										}).Length - 1];
										DataRow[] linkRows = linkFields.Select("CardField='" + cardField + "'");
										if (linkRows.Length > 0)
										{
											whereClause = whereClause + " AND " + linkRows[0]["DbField"].ToString() + " " + QueryFilter.Replace(filterField, "");
										}
									}
								}
								// The count uses the same WHERE text, so totalrecords reflects the
								// filtered set.
								using (SqlCommand sqlCommand = new SqlCommand("select count(*) from " + tableName + whereClause, sqlConnection))
								{
									IDataReader dataReader = sqlCommand.ExecuteReader();
									if (dataReader.Read())
									{
										try
										{
											DEntry.totalrecords = int.Parse(dataReader[0].ToString());
											// recordcount is clamped to the total. With 7 matching
											// rows, a request for 10 becomes 7, and a request for
											// 0 also becomes 7, the last row. A parse failure
											// leaves totalrecords and recordcount unchanged.
											if (DEntry.totalrecords < recordcount)
											{
												recordcount = (int)DEntry.totalrecords;
											}
											if (recordcount == 0)
											{
												recordcount = (int)DEntry.totalrecords;
											}
										}
										catch
										{
										}
									}
									dataReader.Close();
									sqlConnection.Close();
								}
								// The connection was closed after the count, so it is reopened
								// before the record query.
								sqlConnection.Open();
								// The detail row with CardField 'U' names the external column used
								// as the default ordering key and returned as UFLDEXCELREFNEW_U.
								string query = "select  DbField from Card_LiveLink_Detail where LiveLinkId = " + liveLinkIdText + " AND CardField='U'";
								string uniqueField = "";
								using (DataTable uniqueFieldTable = ConnectionHelper.ExecuteDataTable(query))
								{
									if (uniqueFieldTable.Rows.Count > 0)
									{
										uniqueField = uniqueFieldTable.Rows[0][0].ToString();
									}
								}
								using (sqlDataAdapter = new SqlDataAdapter("select " + dbFields + " from " + tableName, sqlConnection))
								{
									string[] dbFieldNames = dbFields.Split(new char[]
									{
										','
									});
									string selectFields = "";
									string groupFields = "";
									// Each link row is aliased once, and groupFields collects
									// distinct column names. For example, mappings Name→5 and
									// Age→6 give "Name as Field_5,Age as Field_6", while
									// groupFields grows ",Name," then ",Name,Age," and is trimmed
									// to "Name,Age".
									foreach (DataRow dataRow in linkFields.Rows)
									{
										bool fieldAdded = false;
										for (int i = 0; i < dbFieldNames.Length; i++)
										{
											string dbFieldName = dbFieldNames[i];
											if (dataRow["DbField"].ToString() == dbFieldName && !fieldAdded)
											{
												fieldAdded = true;
												selectFields = selectFields + dbFieldName + " as Field_" + dataRow["CardField"].ToString() + ",";
												if (!groupFields.Contains("," + dbFieldName + ","))
												{
													groupFields = ((!groupFields.EndsWith(",")) ? (groupFields + "," + dbFieldName + ",") : (groupFields + dbFieldName + ","));
												}
											}
										}
									}
									if (selectFields.EndsWith(","))
									{
										selectFields = selectFields.Remove(selectFields.LastIndexOf(','));
									}
									if (groupFields.EndsWith(","))
									{
										groupFields = groupFields.Remove(groupFields.LastIndexOf(','));
									}
									if (groupFields.StartsWith(","))
									{
										groupFields = groupFields.Substring(1);
									}
									// Without a custom sort, the unique field orders the rows. If
									// no 'U' mapping exists, uniqueField is empty and the
									// generated SQL is incomplete.
									string orderClause = " order by " + uniqueField;
									if (orderBy != "")
									{
										orderClause = orderBy;
									}
									StringBuilder stringBuilder = new StringBuilder();
									// ROW_NUMBER numbers the filtered rows in sort order, and the
									// outer query keeps the one numbered recordcount. With
									// recordcount 3 and rows ordered by Id, the third row by Id is
									// returned.
									stringBuilder.Append("Select " + selectFields + "," + uniqueField + " AS UFLDEXCELREFNEW_U from (Select ROW_NUMBER() OVER (" + orderClause);
									stringBuilder.Append(") as 'Row_Number', *");
									stringBuilder.Append(" from " + tableName + whereClause + " ) as tbl " + whereClause + " AND tbl.Row_Number = " + recordcount.ToString());
									if (orderBy != "")
									{
										// With a custom sort, the result is grouped by every
										// selected column plus the unique field, then ordered
										// again by the same sort.
										stringBuilder.Append(" GROUP BY " + groupFields + "," + uniqueField + " " + orderBy);
									}
									using (SqlCommand recordCommand = new SqlCommand(stringBuilder.ToString(), sqlConnection))
									{
										try
										{
											IDataReader recordReader = recordCommand.ExecuteReader();
											if (recordReader.Read())
											{
												// At most one row comes back, and it is handed to
												// LoadControls as a data reader.
												this.LoadControls(recordReader, DataEntryViewModel.DataEntryForm.grdDataEntryAcc, "all");
											}
											recordReader.Close();
											sqlConnection.Close();
										}
										catch (Exception ex)
										{
											MessageBox.Show("Could not load records" + Environment.NewLine + ex.Message);
										}
									}
								}
							}
							else
							{
								MessageBox.Show("Could Not Connect To Sql Server");
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show("Could not Connect to Sql Server" + Environment.NewLine + ex.Message);
						}
					}
					else if (linkedTo == "Access")
					{
						OleDbConnection oleDbConnection = new OleDbConnection();
						oleDbConnection.ConnectionString = connectionString;
						try
						{
							oleDbConnection.Open();
							if (oleDbConnection.State == ConnectionState.Open)
							{
								cardTable.Rows.Clear();
								cardTable.AcceptChanges();
								// The Access path reads every row of the linked table with no
								// filter or sort applied. It copies each row into cardTable under
								// Field_<CardField> names as text.
								OleDbDataAdapter sourceAdapter = new OleDbDataAdapter("select " + string.Join(",", (from x in linkFields.AsEnumerable()
								select x["DbField"].ToString()).ToArray<string>()) + " from " + tableName, oleDbConnection);
								DataTable sourceTable = new DataTable();
								sourceAdapter.Fill(sourceTable);
								foreach (DataRow sourceRow in sourceTable.Rows)
								{
									DataRow cardRow = cardTable.NewRow();
									foreach (DataRow linkField in linkFields.Rows)
									{
										cardRow["Field_" + linkField["CardField"].ToString()] = sourceRow[linkField["DbField"].ToString()].ToString();
									}
									cardTable.Rows.Add(cardRow);
									cardTable.AcceptChanges();
								}
								// As for Sql Server: the record at recordcount, or the last one when
								// recordcount is 0 or past the end, goes into the controls.
								DEntry.totalrecords = cardTable.Rows.Count;
								if (recordcount == 0 || DEntry.totalrecords < recordcount)
								{
									recordcount = cardTable.Rows.Count;
								}
								if (recordcount > 0)
								{
									this.LoadControls(cardTable.Rows[recordcount - 1], DataEntryViewModel.DataEntryForm.grdDataEntryAcc, "all");
								}
							}
							else
							{
								MessageBox.Show("Could Not Connect To Access");
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show("Could not Connect to Access" + Environment.NewLine + ex.Message);
						}
						finally
						{
							oleDbConnection.Dispose();
						}
					}
				}
				else
				{
					try
					{
						if (liveLinkRow == null)
						{
							// Without a live link, the search runs on the card's own table.
							string searchQuery = string.Format("select * from  Card_" + CardId.ToString() + " where ", new object[0]);
							if (QueryFilter != "")
							{
								DataTable columns = this.GetTableColumns(CardId);
								foreach (DataRow column in columns.Rows)
								{
									if (column["name"].ToString().StartsWith("Field_"))
									{
										// Each Field_ column gets a "like '%text%'" test, and the
										// tests are joined with OR. Quotes in the text are
										// doubled.
										searchQuery += string.Format(column["name"].ToString() + " like '%" + (QueryFilter ?? string.Empty).Replace("'", "''") + "%'  or ", new object[0]);
									}
								}
								// As in DEntry.LoadCardRecords, the first match goes into the controls.
								DataTable found = ConnectionHelper.ExecuteDataTable(searchQuery.TrimEnd("or ".ToCharArray()));
								if (found.Rows.Count > 0)
									this.LoadControls(found.Rows[0], DataEntryViewModel.DataEntryForm.grdDataEntryAcc, "all");
							}
						}
						else
						{
							string connectionString = liveLinkRow["ConnectionString"].ToString();
							string linkedTo = liveLinkRow["LinkedTo"].ToString();
							string liveLinkIdText = liveLinkRow["LiveLinkId"].ToString();
							string tableName = liveLinkRow["TableName"].ToString();
							// This mapping query has no Design_Master join, so every detail row of
							// the link is used, including any with CardField 'U'.
							string query2 = "select CardField, DbField, LiveLinkDetId from Card_LiveLink_Detail where LiveLinkId = " + liveLinkIdText;
							ConnectionHelper.sqlCon();
							DataTable linkFields = ConnectionHelper.ExecuteDataTable(query2);
							DataTable cardTable = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId.ToString() + " limit 1");
							if (linkedTo == "Sql Server")
							{
								System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection();
								sqlConnection.ConnectionString = connectionString;
								try
								{
									sqlConnection.Open();
									if (sqlConnection.State == ConnectionState.Open)
									{
										cardTable.Rows.Clear();
										cardTable.AcceptChanges();
										SqlDataAdapter sourceAdapter = new SqlDataAdapter("select " + string.Join(",", (from x in linkFields.AsEnumerable()
										select x["DbField"].ToString()).ToArray<string>()) + " from " + tableName, sqlConnection);
										DataTable sourceTable = new DataTable();
										sourceAdapter.Fill(sourceTable);
										foreach (DataRow sourceRow in sourceTable.Rows)
										{
											DataRow cardRow = cardTable.NewRow();
											foreach (DataRow linkField in linkFields.Rows)
											{
												cardRow["Field_" + linkField["CardField"].ToString()] = sourceRow[linkField["DbField"].ToString()].ToString();
											}
											cardTable.Rows.Add(cardRow);
											cardTable.AcceptChanges();
										}
										// Only the first copied row is shown. Connection or query
										// errors are swallowed, and the grid stays unchanged.
										if (cardTable.Rows.Count > 0)
											this.LoadControls(cardTable.Rows[0], DataEntryViewModel.DataEntryForm.grdDataEntryAcc, "all");
									}
								}
								catch (Exception)
								{
								}
								finally
								{
									sqlConnection.Dispose();
								}
							}
							else if (linkedTo == "Access")
							{
								OleDbConnection oleDbConnection = new OleDbConnection();
								oleDbConnection.ConnectionString = connectionString;
								try
								{
									oleDbConnection.Open();
									if (oleDbConnection.State == ConnectionState.Open)
									{
										cardTable.Rows.Clear();
										cardTable.AcceptChanges();
										OleDbDataAdapter sourceAdapter = new OleDbDataAdapter("select " + string.Join(",", (from x in linkFields.AsEnumerable()
										select x["DbField"].ToString()).ToArray<string>()) + " from " + tableName, oleDbConnection);
										DataTable sourceTable = new DataTable();
										sourceAdapter.Fill(sourceTable);
										foreach (DataRow sourceRow in sourceTable.Rows)
										{
											DataRow cardRow = cardTable.NewRow();
											foreach (DataRow linkField in linkFields.Rows)
											{
												cardRow["Field_" + linkField["CardField"].ToString()] = sourceRow[linkField["DbField"].ToString()].ToString();
											}
											cardTable.Rows.Add(cardRow);
											cardTable.AcceptChanges();
										}
										if (cardTable.Rows.Count > 0)
											this.LoadControls(cardTable.Rows[0], DataEntryViewModel.DataEntryForm.grdDataEntryAcc, "all");
									}
								}
								catch (Exception)
								{
								}
								finally
								{
									oleDbConnection.Dispose();
								}
							}
						}
					}
					catch
					{
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public DataSet SelectCardRecords(string types)
		{
			// "Quick" selects the quick layout for the static dataentrycardId rather than any card
			// passed in. Any other value returns the model's full DataEntryLoadControls set.
			if (types.Equals("Quick"))
			{
				return this.DataEntryModel.DataEntryLoadControlsQuick(DataEntryViewModel.dataentrycardId.ToString());
			}
			return this.DataEntryModel.DataEntryLoadControls;
		}
	}
}
