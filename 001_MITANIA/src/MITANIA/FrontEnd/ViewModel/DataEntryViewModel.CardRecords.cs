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
		public void LoadCardRecords(long CardId, string QueryFilter, DataRow LiveLinkId, string type, int recordcount)
		{
			try
			{
				if (type.Equals(string.Empty))
				{
					string connectionString = LiveLinkId["ConnectionString"].ToString();
					string linkedTo = LiveLinkId["LinkedTo"].ToString();
					string liveLinkIdText = LiveLinkId["LiveLinkId"].ToString();
					string tableName = LiveLinkId["TableName"].ToString();
					DataTable linkFields = ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField  where LiveLinkId = " + liveLinkIdText);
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
								string whereClause = " WHERE 1=1 ";
								string orderBy = "";
								if (QueryFilter != "")
								{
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
													if (conditionCount == 0)
													{
														whereClause += " AND (  ";
													}
													DataRow[] array = linkFields.Select("CardField='" + current.DesignId + "'");
													if (conditionCount > 0)
													{
														whereClause = whereClause + " " + current.Operator + " ";
													}
													if (array.Length > 0)
													{
														whereClause = whereClause + "( " + array[0]["DbField"].ToString() + " " + ReportViewModel.GetOperatorText(current.OperatorString) + " '" + (ReportViewModel.FormatString(current.Search, current.ConditionString) ?? string.Empty).Replace("'", "''") + "' ) ";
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
												DataRow[] array = linkFields.Select("CardField='" + primarySort.DesignId + "'");
												orderBy = orderBy + array[0]["DbField"].ToString() + " " + primarySort.Operator + ",";
											}
											if (secondSort != null)
											{
												DataRow[] array2 = linkFields.Select("CardField='" + secondSort.DesignId + "'");
												orderBy = orderBy + array2[0]["DbField"].ToString() + " " + secondSort.Operator + ",";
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
										string text8 = QueryFilter.Split(separator, StringSplitOptions.RemoveEmptyEntries)[0];
										string cardField = text8.Split(new char[]{
											'_'
										})[text8.Split(new char[]{
											'_'
										}).Length - 1];
										DataRow[] array3 = linkFields.Select("CardField='" + cardField + "'");
										if (array3.Length > 0)
										{
											whereClause = whereClause + " AND " + array3[0]["DbField"].ToString() + " " + QueryFilter.Replace(text8, "");
										}
									}
								}
								using (SqlCommand sqlCommand = new SqlCommand("select count(*) from " + tableName + whereClause, sqlConnection))
								{
									IDataReader dataReader = sqlCommand.ExecuteReader();
									if (dataReader.Read())
									{
										try
										{
											DEntry.totalrecords = int.Parse(dataReader[0].ToString());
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
								sqlConnection.Open();
								string query = "select  DbField from Card_LiveLink_Detail where LiveLinkId = " + liveLinkIdText + " AND CardField='U'";
								string uniqueField = "";
								using (DataTable dataTable5 = ConnectionHelper.ExecuteDataTable(query))
								{
									if (dataTable5.Rows.Count > 0)
									{
										uniqueField = dataTable5.Rows[0][0].ToString();
									}
								}
								using (sqlDataAdapter = new SqlDataAdapter("select " + dbFields + " from " + tableName, sqlConnection))
								{
									string[] array4 = dbFields.Split(new char[]
									{
										','
									});
									string selectFields = "";
									string groupFields = "";
									foreach (DataRow dataRow in linkFields.Rows)
									{
										bool flag2 = false;
										string[] array5 = array4;
										for (int i = 0; i < array5.Length; i++)
										{
											string text12 = array5[i];
											if (dataRow["DbField"].ToString() == text12 && !flag2)
											{
												flag2 = true;
												selectFields = selectFields + text12 + " as Field_" + dataRow["CardField"].ToString() + ",";
												if (!groupFields.Contains("," + text12 + ","))
												{
													groupFields = ((!groupFields.EndsWith(",")) ? (groupFields + "," + text12 + ",") : (groupFields + text12 + ","));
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
									string orderClause = " order by " + uniqueField;
									if (orderBy != "")
									{
										orderClause = orderBy;
									}
									StringBuilder stringBuilder = new StringBuilder();
									stringBuilder.Append("Select " + selectFields + "," + uniqueField + " AS UFLDEXCELREFNEW_U from (Select ROW_NUMBER() OVER (" + orderClause);
									stringBuilder.Append(") as 'Row_Number', *");
									stringBuilder.Append(" from " + tableName + whereClause + " ) as tbl " + whereClause + " AND tbl.Row_Number = " + recordcount.ToString());
									if (orderBy != "")
									{
										stringBuilder.Append(" GROUP BY " + groupFields + "," + uniqueField + " " + orderBy);
									}
									using (SqlCommand sqlCommand2 = new SqlCommand(stringBuilder.ToString(), sqlConnection))
									{
										try
										{
											IDataReader dataReader2 = sqlCommand2.ExecuteReader();
											if (dataReader2.Read())
											{
												this.LoadControls(dataReader2, DataEntryViewModel.DataEntryForm.grdDataEntryAcc, "all");
											}
											dataReader2.Close();
											sqlConnection.Close();
										}
										catch (Exception ex3)
										{
											MessageBox.Show("Could not load records" + Environment.NewLine + ex3.Message);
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
								OleDbDataAdapter oleDbDataAdapter2 = new OleDbDataAdapter("select " + string.Join(",", (from x in linkFields.AsEnumerable()
								select x["DbField"].ToString()).ToArray<string>()) + " from " + tableName, oleDbConnection);
								DataTable dataTable8 = new DataTable();
								oleDbDataAdapter2.Fill(dataTable8);
								foreach (DataRow dataRow2 in dataTable8.Rows)
								{
									DataRow dataRow3 = cardTable.NewRow();
									foreach (DataRow dataRow4 in linkFields.Rows)
									{
										dataRow3["Field_" + dataRow4["CardField"].ToString()] = dataRow2[dataRow4["DbField"].ToString()].ToString();
									}
									cardTable.Rows.Add(dataRow3);
									cardTable.AcceptChanges();
								}
							}
							else
							{
								MessageBox.Show("Could Not Connect To Access");
							}
						}
						catch (Exception ex2)
						{
							MessageBox.Show("Could not Connect to Access" + Environment.NewLine + ex2.Message);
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
						if (LiveLinkId == null)
						{
							string text14 = string.Format("select * from  Card_" + CardId.ToString() + " where ", new object[0]);
							if (QueryFilter != "")
							{
								DataTable dataTable9 = this.GetTableColumns(CardId);
								foreach (DataRow dataRow5 in dataTable9.Rows)
								{
									if (dataRow5["name"].ToString().StartsWith("Field_"))
									{
										text14 += string.Format(dataRow5["name"].ToString() + " like '%" + (QueryFilter ?? string.Empty).Replace("'", "''") + "%'  or ", new object[0]);
									}
								}
								ConnectionHelper.ExecuteDataTable(text14.TrimEnd("or ".ToCharArray()));
							}
						}
						else
						{
							string connectionString = LiveLinkId["ConnectionString"].ToString();
							string linkedTo = LiveLinkId["LinkedTo"].ToString();
							string liveLinkIdText = LiveLinkId["LiveLinkId"].ToString();
							string tableName = LiveLinkId["TableName"].ToString();
							string query2 = "select CardField, DbField, LiveLinkDetId from Card_LiveLink_Detail where LiveLinkId = " + liveLinkIdText;
							ConnectionHelper.sqlCon();
							DataTable linkFields = ConnectionHelper.ExecuteDataTable(query2);
							DataTable cardTable = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId.ToString() + " limit 1");
							if (linkedTo == "Sql Server")
							{
								System.Data.SqlClient.SqlConnection sqlConnection2 = new System.Data.SqlClient.SqlConnection();
								sqlConnection2.ConnectionString = connectionString;
								try
								{
									sqlConnection2.Open();
									if (sqlConnection2.State == ConnectionState.Open)
									{
										cardTable.Rows.Clear();
										cardTable.AcceptChanges();
										SqlDataAdapter sqlDataAdapter3 = new SqlDataAdapter("select " + string.Join(",", (from x in linkFields.AsEnumerable()
										select x["DbField"].ToString()).ToArray<string>()) + " from " + tableName, sqlConnection2);
										DataTable dataTable14 = new DataTable();
										sqlDataAdapter3.Fill(dataTable14);
										foreach (DataRow dataRow6 in dataTable14.Rows)
										{
											DataRow dataRow7 = cardTable.NewRow();
											foreach (DataRow dataRow8 in linkFields.Rows)
											{
												dataRow7["Field_" + dataRow8["CardField"].ToString()] = dataRow6[dataRow8["DbField"].ToString()].ToString();
											}
											cardTable.Rows.Add(dataRow7);
											cardTable.AcceptChanges();
										}
									}
								}
								catch (Exception)
								{
								}
								finally
								{
									sqlConnection2.Dispose();
								}
							}
							else if (linkedTo == "Access")
							{
								OleDbConnection oleDbConnection2 = new OleDbConnection();
								oleDbConnection2.ConnectionString = connectionString;
								try
								{
									oleDbConnection2.Open();
									if (oleDbConnection2.State == ConnectionState.Open)
									{
										cardTable.Rows.Clear();
										cardTable.AcceptChanges();
										OleDbDataAdapter oleDbDataAdapter4 = new OleDbDataAdapter("select " + string.Join(",", (from x in linkFields.AsEnumerable()
										select x["DbField"].ToString()).ToArray<string>()) + " from " + tableName, oleDbConnection2);
										DataTable dataTable16 = new DataTable();
										oleDbDataAdapter4.Fill(dataTable16);
										foreach (DataRow dataRow9 in dataTable16.Rows)
										{
											DataRow dataRow10 = cardTable.NewRow();
											foreach (DataRow dataRow11 in linkFields.Rows)
											{
												dataRow10["Field_" + dataRow11["CardField"].ToString()] = dataRow9[dataRow11["DbField"].ToString()].ToString();
											}
											cardTable.Rows.Add(dataRow10);
											cardTable.AcceptChanges();
										}
									}
								}
								catch (Exception)
								{
								}
								finally
								{
									oleDbConnection2.Dispose();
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
			if (types.Equals("Quick"))
			{
				return this.DataEntryModel.DataEntryLoadControlsQuick(DataEntryViewModel.dataentrycardId.ToString());
			}
			return this.DataEntryModel.DataEntryLoadControls;
		}
	}
}
