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
			DataTable dataTable = new DataTable();
			try
			{
				if (type.Equals(string.Empty))
				{
					string text = LiveLinkId["ConnectionString"].ToString();
					string text2 = LiveLinkId["LinkedTo"].ToString();
					string text3 = LiveLinkId["LiveLinkId"].ToString();
					string text4 = LiveLinkId["TableName"].ToString();
					DataTable dataTable2 = ConnectionHelper.ExecuteDataTable("select CardField, DbField, LiveLinkDetId, TypeID from Card_LiveLink_Detail INNER JOIN Design_Master ON Design_Master.DesignId = Card_LiveLink_Detail.CardField  where LiveLinkId = " + text3);
					DataTable dataTable3 = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId.ToString() + " limit 1");
					if (text2 == "Sql Server")
					{
						SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
						System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection();
						sqlConnection.ConnectionString = text + ";Connection Timeout=5000";
						try
						{
							sqlConnection.Open();
							if (sqlConnection.State == ConnectionState.Open)
							{
								dataTable3.Rows.Clear();
								dataTable3.AcceptChanges();
								DataTable dataTable4 = new DataTable();
								string text5 = string.Join(",", (from x in dataTable2.AsEnumerable()
								select x["DbField"].ToString()).ToArray<string>());
								string text6 = " WHERE 1=1 ";
								string text7 = "";
								if (QueryFilter != "")
								{
									if (DataEntryViewModel.lstSearch.Count > 0)
									{
										int num = 0;
										searchcriteria searchcriteria = null;
										searchcriteria searchcriteria2 = null;
										foreach (searchcriteria current in DataEntryViewModel.lstSearch)
										{
											if (current.DbFld == "Primary Sort")
											{
												searchcriteria = current;
											}
											else
											{
												if (current.DbFld == "Second Sort")
												{
													searchcriteria2 = current;
												}
												else
												{
													if (num == 0)
													{
														text6 += " AND (  ";
													}
													DataRow[] array = dataTable2.Select("CardField='" + current.DesignId + "'");
													if (num > 0)
													{
														text6 = text6 + " " + current.Operator + " ";
													}
													if (array.Length > 0)
													{
														text6 = text6 + "( " + array[0]["DbField"].ToString() + " " + ReportViewModel.GetOperatorText(current.OperatorString) + " '" + (ReportViewModel.FormatString(current.Search, current.ConditionString) ?? string.Empty).Replace("'", "''") + "' ) ";
													}
													num++;
												}
											}
										}
										if (num > 0)
										{
											text6 += ")";
										}
										if (searchcriteria != null || searchcriteria2 != null)
										{
											text7 += " ORDER BY ";
											if (searchcriteria != null)
											{
												DataRow[] array = dataTable2.Select("CardField='" + searchcriteria.DesignId + "'");
												text7 = text7 + array[0]["DbField"].ToString() + " " + searchcriteria.Operator + ",";
											}
											if (searchcriteria2 != null)
											{
												DataRow[] array2 = dataTable2.Select("CardField='" + searchcriteria2.DesignId + "'");
												text7 = text7 + array2[0]["DbField"].ToString() + " " + searchcriteria2.Operator + ",";
											}
											if (text7.EndsWith(","))
											{
												text7 = text7.Remove(text7.LastIndexOf(','));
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
										DataRow[] array3 = dataTable2.Select("CardField='" + cardField + "'");
										if (array3.Length > 0)
										{
											text6 = text6 + " AND " + array3[0]["DbField"].ToString() + " " + QueryFilter.Replace(text8, "");
										}
									}
								}
								using (SqlCommand sqlCommand = new SqlCommand("select count(*) from " + text4 + text6, sqlConnection))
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
								string query = "select  DbField from Card_LiveLink_Detail where LiveLinkId = " + text3 + " AND CardField='U'";
								string text9 = "";
								using (DataTable dataTable5 = ConnectionHelper.ExecuteDataTable(query))
								{
									if (dataTable5.Rows.Count > 0)
									{
										text9 = dataTable5.Rows[0][0].ToString();
									}
								}
								using (sqlDataAdapter = new SqlDataAdapter("select " + text5 + " from " + text4, sqlConnection))
								{
									DataTable dataTable6 = new DataTable();
									string[] array4 = text5.Split(new char[]
									{
										','
									});
									string text10 = "";
									string text11 = "";
									foreach (DataRow dataRow in dataTable2.Rows)
									{
										bool flag2 = false;
										string[] array5 = array4;
										for (int i = 0; i < array5.Length; i++)
										{
											string text12 = array5[i];
											if (dataRow["DbField"].ToString() == text12 && !flag2)
											{
												flag2 = true;
												text10 = text10 + text12 + " as Field_" + dataRow["CardField"].ToString() + ",";
												if (!text11.Contains("," + text12 + ","))
												{
													text11 = ((!text11.EndsWith(",")) ? (text11 + "," + text12 + ",") : (text11 + text12 + ","));
												}
											}
										}
									}
									if (text10.EndsWith(","))
									{
										text10 = text10.Remove(text10.LastIndexOf(','));
									}
									if (text11.EndsWith(","))
									{
										text11 = text11.Remove(text11.LastIndexOf(','));
									}
									if (text11.StartsWith(","))
									{
										text11 = text11.Substring(1);
									}
									string text13 = " order by " + text9;
									if (text7 != "")
									{
										text13 = text7;
									}
									StringBuilder stringBuilder = new StringBuilder();
									stringBuilder.Append("Select " + text10 + "," + text9 + " AS UFLDEXCELREFNEW_U from (Select ROW_NUMBER() OVER (" + text13);
									stringBuilder.Append(") as 'Row_Number', *");
									stringBuilder.Append(" from " + text4 + text6 + " ) as tbl " + text6 + " AND tbl.Row_Number = " + recordcount.ToString());
									if (text7 != "")
									{
										stringBuilder.Append(" GROUP BY " + text11 + "," + text9 + " " + text7);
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
											int num6 = (int)MessageBox.Show("Could not load records" + Environment.NewLine + ex3.Message.ToString());
										}
									}
								}
							}
							else
							{
								int num2 = (int)MessageBox.Show("Could Not Connect To Sql Server");
							}
						}
						catch (Exception ex)
						{
							int num3 = (int)MessageBox.Show("Could not Connect to Sql Server" + Environment.NewLine + ex.Message.ToString());
						}
					}
					else if (text2 == "Access")
					{
						OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter();
						OleDbConnection oleDbConnection = new OleDbConnection();
						oleDbConnection.ConnectionString = text;
						try
						{
							oleDbConnection.Open();
							if (oleDbConnection.State == ConnectionState.Open)
							{
								dataTable3.Rows.Clear();
								dataTable3.AcceptChanges();
								DataTable dataTable7 = new DataTable();
								OleDbDataAdapter oleDbDataAdapter2 = new OleDbDataAdapter("select " + string.Join(",", (from x in dataTable2.AsEnumerable()
								select x["DbField"].ToString()).ToArray<string>()) + " from " + text4, oleDbConnection);
								DataTable dataTable8 = new DataTable();
								oleDbDataAdapter2.Fill(dataTable8);
								foreach (DataRow dataRow2 in dataTable8.Rows)
								{
									DataRow dataRow3 = dataTable3.NewRow();
									foreach (DataRow dataRow4 in dataTable2.Rows)
									{
										dataRow3["Field_" + dataRow4["CardField"].ToString()] = dataRow2[dataRow4["DbField"].ToString()].ToString();
									}
									dataTable3.Rows.Add(dataRow3);
									dataTable3.AcceptChanges();
								}
							}
							else
							{
								int num4 = (int)MessageBox.Show("Could Not Connect To Access");
							}
						}
						catch (Exception ex2)
						{
							int num5 = (int)MessageBox.Show("Could not Connect to Access" + Environment.NewLine + ex2.Message.ToString());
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
								dataTable = ConnectionHelper.ExecuteDataTable(text14.TrimEnd("or ".ToCharArray()));
							}
						}
						else
						{
							DataTable dataTable10 = new DataTable();
							string text15 = LiveLinkId["ConnectionString"].ToString();
							string text16 = LiveLinkId["LinkedTo"].ToString();
							string text17 = LiveLinkId["LiveLinkId"].ToString();
							string text18 = LiveLinkId["TableName"].ToString();
							string query2 = "select CardField, DbField, LiveLinkDetId from Card_LiveLink_Detail where LiveLinkId = " + text17;
							ConnectionHelper.sqlCon();
							DataTable dataTable11 = ConnectionHelper.ExecuteDataTable(query2);
							DataTable dataTable12 = ConnectionHelper.ExecuteDataTable("select * from Card_" + CardId.ToString() + " limit 1");
							if (text16 == "Sql Server")
							{
								SqlDataAdapter sqlDataAdapter2 = new SqlDataAdapter();
								System.Data.SqlClient.SqlConnection sqlConnection2 = new System.Data.SqlClient.SqlConnection();
								sqlConnection2.ConnectionString = text15;
								try
								{
									sqlConnection2.Open();
									if (sqlConnection2.State == ConnectionState.Open)
									{
										dataTable12.Rows.Clear();
										dataTable12.AcceptChanges();
										DataTable dataTable13 = new DataTable();
										SqlDataAdapter sqlDataAdapter3 = new SqlDataAdapter("select " + string.Join(",", (from x in dataTable11.AsEnumerable()
										select x["DbField"].ToString()).ToArray<string>()) + " from " + text18, sqlConnection2);
										DataTable dataTable14 = new DataTable();
										sqlDataAdapter3.Fill(dataTable14);
										foreach (DataRow dataRow6 in dataTable14.Rows)
										{
											DataRow dataRow7 = dataTable12.NewRow();
											foreach (DataRow dataRow8 in dataTable11.Rows)
											{
												dataRow7["Field_" + dataRow8["CardField"].ToString()] = dataRow6[dataRow8["DbField"].ToString()].ToString();
											}
											dataTable12.Rows.Add(dataRow7);
											dataTable12.AcceptChanges();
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
							else if (text16 == "Access")
							{
								OleDbDataAdapter oleDbDataAdapter3 = new OleDbDataAdapter();
								OleDbConnection oleDbConnection2 = new OleDbConnection();
								oleDbConnection2.ConnectionString = text15;
								try
								{
									oleDbConnection2.Open();
									if (oleDbConnection2.State == ConnectionState.Open)
									{
										dataTable12.Rows.Clear();
										dataTable12.AcceptChanges();
										DataTable dataTable15 = new DataTable();
										OleDbDataAdapter oleDbDataAdapter4 = new OleDbDataAdapter("select " + string.Join(",", (from x in dataTable11.AsEnumerable()
										select x["DbField"].ToString()).ToArray<string>()) + " from " + text18, oleDbConnection2);
										DataTable dataTable16 = new DataTable();
										oleDbDataAdapter4.Fill(dataTable16);
										foreach (DataRow dataRow9 in dataTable16.Rows)
										{
											DataRow dataRow10 = dataTable12.NewRow();
											foreach (DataRow dataRow11 in dataTable11.Rows)
											{
												dataRow10["Field_" + dataRow11["CardField"].ToString()] = dataRow9[dataRow11["DbField"].ToString()].ToString();
											}
											dataTable12.Rows.Add(dataRow10);
											dataTable12.AcceptChanges();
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
