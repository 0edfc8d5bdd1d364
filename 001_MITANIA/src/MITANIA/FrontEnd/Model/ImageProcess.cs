/*
 * Stores and reads per-card image rows in two tables: ImageSource holds the image placed on a
 * record with its tone, position, size and crop values, and ImageSave holds saved copies of those
 * values. Most writes branch on ConnectionHelper.ActiveConnection. Under "Default" FileName is
 * written as text, while the other branches usually bind it as a binary parameter. Rows with recid
 * 0 belong to an unsaved record: UpdateImgPaths and UpdateCroppedImage move them to a real record
 * id, and DeleteCardIDImages drops them and copies ImageSave values back into ImageSource. The
 * GetBitmapFromByte overloads decode bytes through the static fields bmp and m.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Data.OracleClient;
using System.Drawing;
using System.IO;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Media.Imaging;
using MITANIA.FrontEnd.DataAccess;


namespace MITANIA.FrontEnd.Model
{
    /// <summary>
    /// ImageProcess provides functionality for saving, retrieving,
    /// and updating image paths and properties in the database.
    /// </summary>
    public class ImageProcess
    {
        /// <summary>
        /// Shared by both GetBitmapFromByte overloads, which assign the decoded bitmap here and set
        /// it back to null once its size has been read. Because the field is static, overlapping
        /// calls on different threads use the same slot.
        /// </summary>
        public static Bitmap bmp;
        /// <summary>
        /// Holds the stream over the byte array that GetBitmapFromByte decodes. The using block in
        /// each overload disposes it, so after a call the field still refers to that disposed
        /// stream rather than being null.
        /// </summary>
        public static MemoryStream m;

        /// <summary>
        /// Saves the image path and its associated properties to the database.
        /// Inserts a new record into the ImageSource table.
        /// </summary>
        public static void InsertImagePath(string path, string imageid, int cardid, int recid, string imgtype,
            double brightness, double contrast, double saturation, double sharpness, double chromakey,
            double transparency, double leftpoint, double toppoint, double height, double width,
            double ImgLeft, double ImgTop, int imgheight, int imgwidth)
        {
            // Every branch runs inside this try. A bad base64 path, a failed query or an
            // unavailable connection all end in the error dialog below, and the method then
            // returns normally, so callers cannot tell from the return whether the row was
            // written.
            try
            {
                // store the selected image in datasource
                if (ConnectionHelper.ActiveConnection == "Default")
                {
                    // Under "Default" the whole row is literal SQL. path and imageid are quoted
                    // text with each single quote doubled (it's becomes it''s). cardid and recid
                    // are bare integers, and every double goes through ToString() in the current
                    // culture and is then quoted.
                    using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                      "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                      "Values('" + path.Replace("'", "''") + "','" + imageid.Replace("'", "''") + "'," + cardid.ToString() + "," + recid.ToString() + "," +
                      "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                      "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                      "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                      "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')", ConnectionHelper.sqlCon()))
                    {
                        cmd.CommandType = CommandType.Text;
                        // Only the command text is passed on, to
                        // ConnectionHelper.ExecuteNonQuery(string). The SQLiteCommand itself is
                        // disposed when the using block ends.
                        ConnectionHelper.ExecuteNonQuery(cmd.CommandText);
                    }
                }

                else if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                {
                    // Oracle and Access take the row in two steps. This insert writes every column
                    // but leaves FileName as an empty string, and the binary image is attached
                    // afterwards by an UPDATE on the new row's ID.
                    ConnectionHelper.ExecuteNonQuery("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                      "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                      "Values('','" + imageid.Replace("'", "''") + "'," + cardid.ToString() + "," + recid.ToString() + "," +
                      "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                      "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                      "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                      "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')");

                    // The new row is taken to be the largest ID in ImageSource, read straight
                    // after the insert. The value is converted to text and concatenated into the
                    // UPDATE's WHERE clause, so the later write targets whichever row holds
                    // MAX(ID) at that moment.
                    string imgId = ConnectionHelper.ExecuteDataTable("SELECT MAX(ID) FROM IMAGESOURCE").Rows[0][0].ToString();
                    if (ConnectionHelper.ActiveConnection == "Access")
                    {
                        // The Access connection comes from ConnectionHelper.AccessCon() and is
                        // used without an Open call. The helper therefore has to return it already
                        // open for ExecuteNonQuery to run.
                        using(OleDbConnection cn = ConnectionHelper.AccessCon())
                        {
                    using (OleDbCommand cmd = new OleDbCommand("UPDATE ImageSource SET FileName = :FileName WHERE ID=" + imgId, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // Here path is treated as base64, not as a file path.
                        // Convert.FromBase64String decodes it, and a malformed string throws
                        // FormatException, which is caught below. The bytes then pass through
                        // ControlToImage.Compress before being bound as OleDbType.Binary.
                        cmd.Parameters.Add(":FileName", OleDbType.Binary).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                        cmd.ExecuteNonQuery();
                        cn.Close();
                    }
                        }

                    }
                    else
                    {
                    // The Oracle branch follows the same pattern as Access: the connection from
                    // OracleCon() is not opened here, and the UPDATE targets the imgId read above.
                    using (OracleConnection cn = ConnectionHelper.OracleCon())
                    {
                    using (OracleCommand cmd = new OracleCommand("UPDATE ImageSource SET FileName = :FileName WHERE ID=" + imgId, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // The base64 path is decoded and compressed the same way and bound as an
                        // OracleType.Blob under the :FileName name used in the statement.
                        cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                        cmd.ExecuteNonQuery();
                        cn.Close();
                    }
                    }
                    }
                }
                else
                {
                    // This else takes every ActiveConnection value other than "Default", "Oracle"
                    // and "Access". "Sql Server" and any unrecognised value therefore both reach
                    // the single-statement insert below.
                    using (SqlConnection cn = ConnectionHelper.sqlServerCon())
                    {
                        // The command runs on cn, which the using block owns and which is closed below.
                        using (SqlCommand cmd = new SqlCommand("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                         "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                         "Values(@FileName,'" + imageid.Replace("'", "''") + "'," + cardid.ToString() + "," + recid.ToString() + "," +
                         "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                         "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                         "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                         "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')", cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            // Unlike Oracle and Access, the image bytes go in with the insert
                            // itself as the @FileName parameter of type SqlDbType.Image, so no
                            // MAX(ID) lookup is needed.
                            cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded after a fixed Windows Forms message. Its text and
                // type are neither shown nor recorded here.
                System.Windows.Forms.MessageBox.Show("Error in saving image", "Error in saving image", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Saves the image path and its associated properties to the database.
        /// Inserts a new record into the ImageSource table.
        /// </summary>
        public static void InsertImagePath(string path, string imageid, int cardid, int recid, string imgtype,
            double brightness, double contrast, double saturation, double sharpness, double chromakey,
           double transparency, double leftpoint, double toppoint, double height, double width,
            double ImgLeft, double ImgTop, int imgheight, int imgwidth, bool isImport)
        {
            // This overload replaces rather than appends: it first deletes the existing row for
            // the same design, card and record, then inserts. It names "Sql Server" explicitly, so
            // an ActiveConnection matching none of the four names leaves only the delete done.
            try
            {
                // The delete goes through ConnectionHelper.ExecuteNonQuery with a SQLiteCommand on
                // sqlCon(), whatever the active connection is. NumericId turns imageid into a bare
                // number: "0042" gives "DesignId = 42 AND cardid = 7 AND recid = 0". A non-numeric
                // imageid throws here, before anything is inserted, and lands in the catch.
                ConnectionHelper.ExecuteNonQuery(new SQLiteCommand("Delete from ImageSource WHERE DesignId = " + NumericId(imageid) + " AND cardid = " + cardid.ToString() + " AND recid = " + recid.ToString() + "", ConnectionHelper.sqlCon()));
                // store the selected image in datasource
                if (ConnectionHelper.ActiveConnection == "Default")
                {
                    // The column layout is the same as in the first overload, except that DesignId
                    // is now the unquoted NumericId(imageid). This matches the numeric form the
                    // delete above used. FileName is still the path text with quotes doubled.
                    using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                      "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                      "Values('" + path.Replace("'", "''") + "'," + NumericId(imageid) + "," + cardid.ToString() + "," + recid.ToString() + "," +
                      "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                      "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                      "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                      "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')", ConnectionHelper.sqlCon()))
                    {
                        cmd.CommandType = CommandType.Text;
                        ConnectionHelper.ExecuteNonQuery(cmd.CommandText);
                    }
                }
                else if (ConnectionHelper.ActiveConnection.Equals("Sql Server"))
                {
                    // On SQL Server the @FileName parameter carries the decoded, compressed image.
                    // Disposing the connection is left to the using block; this branch has no
                    // explicit Close.
                    using (SqlConnection cn = ConnectionHelper.sqlServerCon())
                    {
                        using (SqlCommand cmd = new SqlCommand("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                          "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                          "Values(@FileName," + NumericId(imageid) + "," + cardid.ToString() + "," + recid.ToString() + "," +
                          "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                          "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                          "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                          "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')", cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            // A path that is not valid base64 throws FormatException here. By then
                            // the delete has already removed the old row, so the record ends with
                            // no ImageSource row for this design.
                            cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                else if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                {
                    // Oracle and Access insert in one statement here, binding the image as
                    // :FileName directly. This replaces the first overload's insert-then-update
                    // sequence that looked up MAX(ID).
                    using (OracleConnection cn = ConnectionHelper.OracleCon())
                    {
                        using (OracleCommand cmd = new OracleCommand("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                          "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                          "Values(:FileName," + NumericId(imageid) + "," + cardid.ToString() + "," + recid.ToString() + "," +
                          "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                          "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                          "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                          "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')", cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                }
                else if (ConnectionHelper.ActiveConnection.Equals("Access"))
                {
                    // The Access branch uses the same statement and placeholder name as Oracle,
                    // with the compressed bytes bound as OleDbType.Binary.
                    using (OleDbConnection cn = ConnectionHelper.AccessCon())
                    {
                        using (OleDbCommand cmd = new OleDbCommand("INSERT INTO ImageSource(FileName,DesignId,cardid,recid,ImageType,Width,Height,TopPoint,LeftPoint," +
                          "Brightness,Contrast,Saturation,Sharpness,ChromaKey,Transparency,CropLeft,CropTop,ImgWidth,ImgHeight)" +
                          "Values(:FileName," + NumericId(imageid) + "," + cardid.ToString() + "," + recid.ToString() + "," +
                          "'" + imgtype.Replace("'", "''") + "','" + width.ToString() + "','" + height.ToString() + "','" + toppoint.ToString() + "','" + leftpoint.ToString() + "'," +
                          "'" + brightness.ToString() + "','" + contrast.ToString() + "','" + saturation.ToString() + "','" + sharpness.ToString() + "'," +
                          "'" + chromakey.ToString() + "','" + transparency.ToString() + "','" + ImgLeft.ToString() + "','" + ImgTop.ToString() + "'," +
                          "'" + imgwidth.ToString() + "','" + imgheight.ToString() + "')", cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add(":FileName", OleDbType.Binary).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The same discard-and-report behaviour as the first overload: the exception is
                // dropped after the fixed message.
                System.Windows.Forms.MessageBox.Show("Error in saving image", "Error in saving image", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Deletes the card's unsaved (recid 0) image rows, then copies the saved crops of the current
        /// record back into ImageSource.
        /// </summary>
        public static void DeleteCardIDImages(long cardid)
        {
            // The order of steps matters. The recid 0 rows are removed from both tables first, and
            // only then are the current record's ImageSource rows rewritten from ImageSave, so
            // those rows return to the values last saved for the record.
            try
            {
                // Rows with recid 0 hold images for the card that are not attached to any record.
                // For card 5 this runs "DELETE FROM ImageSource WHERE CardId=5 and recid=0".
                ConnectionHelper.ExecuteNonQuery("DELETE FROM ImageSource WHERE CardId=" + cardid.ToString() + " and recid=0");
                // The matching recid 0 rows are removed from ImageSave as well, so crops saved for
                // the card but never attached to a record are discarded too.
                ConnectionHelper.ExecuteNonQuery("DELETE FROM ImageSave WHERE CardId=" + cardid.ToString() + " and recid=0");
                // The record id comes from the static DataEntryViewModel.RecordIDSt, concatenated
                // as it is, so that value has to be set before this method runs. An empty result
                // leaves the loop below with nothing to do.
                using (DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT * FROM ImageSave WHERE recid=" + ViewModel.DataEntryViewModel.RecordIDSt + " and CardId=" + cardid.ToString()))
                {
                    // Each saved row overwrites the ImageSource row with the same RecId and
                    // DesignId. Numeric columns are copied through ToString(), the others are
                    // quoted, and ImageType has its quotes doubled.
                    foreach (DataRow row in dt.Rows)
                    {
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                        {
                            using (OracleConnection cn = ConnectionHelper.OracleCon())
                            {
                                using (OracleCommand cmd = new OracleCommand("UPDATE ImageSource SET FileName=:FileName, ImgHeight=" + row["ImgHeight"].ToString() + ", ImgWidth=" + row["ImgWidth"].ToString() + ", CropLeft = '" + row["CropLeft"].ToString() + "', CropTop='" + row["CropTop"].ToString()
                                    + "', Width = '" + row["Width"].ToString() + "', Height = '" + row["Height"].ToString() + "', TopPoint = '" + row["TopPoint"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString()
                                    + "', Brightness = '" + row["Brightness"].ToString() + "', Contrast ='" + row["Contrast"].ToString() + "', Saturation ='" + row["Saturation"].ToString()
                                    + "',Sharpness='" + row["Sharpness"].ToString() + "', ChromaKey='" + row["ChromaKey"].ToString() + "', Transparency='" + row["Transparency"].ToString()
                                    + "', ImageType='" + row["ImageType"].ToString().Replace("'", "''")
                                    + "' WHERE RecId=" + row["RecId"].ToString() + " and DesignId=" + row["DesignId"].ToString(), cn))
                                {
                                    cmd.CommandType = CommandType.Text;
                                    try
                                    {
                                        // The saved FileName is expected to be a byte array. If
                                        // the cast fails, for example when the column holds DBNull
                                        // or text, the catch binds DBNull instead and the UPDATE
                                        // still runs.
                                        cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ((byte[])row["FileName"]);
                                    }
                                    catch
                                    {
                                        cmd.Parameters.Add(":FileName", OracleType.Blob).Value = DBNull.Value;
                                    }
                                    cmd.ExecuteNonQuery();
                                    cn.Close();
                                }
                            }
                        }
                        else if (ConnectionHelper.ActiveConnection == "Access")
                        {
                            using (OleDbConnection cn = ConnectionHelper.AccessCon())
                            {
                                using (OleDbCommand cmd = new OleDbCommand("UPDATE ImageSource SET FileName=:FileName, ImgHeight=" + row["ImgHeight"].ToString() + ", ImgWidth=" + row["ImgWidth"].ToString() + ", CropLeft = '" + row["CropLeft"].ToString() + "', CropTop='" + row["CropTop"].ToString()
                                    + "', Width = '" + row["Width"].ToString() + "', Height = '" + row["Height"].ToString() + "', TopPoint = '" + row["TopPoint"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString()
                                    + "', Brightness = '" + row["Brightness"].ToString() + "', Contrast ='" + row["Contrast"].ToString() + "', Saturation ='" + row["Saturation"].ToString()
                                    + "',Sharpness='" + row["Sharpness"].ToString() + "', ChromaKey='" + row["ChromaKey"].ToString() + "', Transparency='" + row["Transparency"].ToString()
                                    + "', ImageType='" + row["ImageType"].ToString().Replace("'", "''")
                                    + "' WHERE RecId=" + row["RecId"].ToString() + " and DesignId=" + row["DesignId"].ToString(), cn))
                                {
                                    cmd.CommandType = CommandType.Text;
                                    try
                                    {
                                        // The Access branch falls back to DBNull in the same way
                                        // when the saved FileName is not a byte array.
                                        cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ((byte[])row["FileName"]);
                                    }
                                    catch
                                    {
                                        cmd.Parameters.Add(":FileName", OracleType.Blob).Value = DBNull.Value;
                                    }
                                    cmd.ExecuteNonQuery();
                                    cn.Close();
                                }
                            }
                        }
                        else if (ConnectionHelper.ActiveConnection == "Default")
                        {
                            // Under "Default" FileName is text, so it is copied with ToString()
                            // and its quotes doubled rather than bound as bytes. A DBNull there
                            // becomes an empty string.
                            ConnectionHelper.ExecuteNonQuery("UPDATE ImageSource SET FileName='" + row["FileName"].ToString().Replace("'", "''") + "', ImgHeight=" + row["ImgHeight"].ToString() + ", ImgWidth=" + row["ImgWidth"].ToString() + ", CropLeft = '" + row["CropLeft"].ToString() + "', CropTop='" + row["CropTop"].ToString()
                                + "', Width = '" + row["Width"].ToString() + "', Height = '" + row["Height"].ToString() + "', TopPoint = '" + row["TopPoint"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString()
                                + "', Brightness = '" + row["Brightness"].ToString() + "', Contrast ='" + row["Contrast"].ToString() + "', Saturation ='" + row["Saturation"].ToString()
                                + "',Sharpness='" + row["Sharpness"].ToString() + "', ChromaKey='" + row["ChromaKey"].ToString() + "', Transparency='" + row["Transparency"].ToString()
                                + "', ImageType='" + row["ImageType"].ToString().Replace("'", "''")
                                + "' WHERE RecId=" + row["RecId"].ToString() + " and DesignId=" + row["DesignId"].ToString());
                        }
                        else
                        {
                            // Every other ActiveConnection value takes the SQL Server path,
                            // binding FileName as SqlDbType.Image with the same DBNull fallback.
                            using (SqlConnection cn = ConnectionHelper.sqlServerCon())
                            {
                                using (SqlCommand cmd = new SqlCommand("UPDATE ImageSource SET FileName=@FileName, ImgHeight=" + row["ImgHeight"].ToString() + ", ImgWidth=" + row["ImgWidth"].ToString() + ", CropLeft = '" + row["CropLeft"].ToString() + "', CropTop='" + row["CropTop"].ToString()
                                    + "', Width = '" + row["Width"].ToString() + "', Height = '" + row["Height"].ToString() + "', TopPoint = '" + row["TopPoint"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString()
                                    + "', Brightness = '" + row["Brightness"].ToString() + "', Contrast ='" + row["Contrast"].ToString() + "', Saturation ='" + row["Saturation"].ToString()
                                    + "',Sharpness='" + row["Sharpness"].ToString() + "', ChromaKey='" + row["ChromaKey"].ToString() + "', Transparency='" + row["Transparency"].ToString()
                                    + "', ImageType='" + row["ImageType"].ToString().Replace("'", "''")
                                    + "' WHERE RecId=" + row["RecId"].ToString() + " and DesignId=" + row["DesignId"].ToString(), cn))
                                {
                                    cmd.CommandType = CommandType.Text;
                                    try
                                    {
                                        cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = ((byte[])row["FileName"]);
                                    }
                                    catch
                                    {
                                        cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = DBNull.Value;
                                    }
                                    cmd.ExecuteNonQuery();
                                    cn.Close();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through the loop stops the remaining rows and shows this
                // dialog. Rows handled before the failure are not rolled back here.
                System.Windows.Forms.MessageBox.Show("Error in refresh image", "Error in refresh image", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Retrieves an image source from the database.
        /// </summary>
        public static DataSet SelectImageSources(string imageid, int recid, string cardid)
        {
            try
            {
                // Both ids pass through NumericId, so "12" and "012" select the same rows. A
                // non-numeric id throws inside the try.
                return (ConnectionHelper.ExecuteDataSet("SELECT * FROM ImageSource WHERE CardId=" + NumericId(cardid) + " and DesignId=" + NumericId(imageid) + " and recid=" + recid.ToString()));
            }
            catch (Exception ex)
            {
                // Any failure returns null rather than an empty DataSet, so callers have to test
                // for null before reading Tables[0].
                return null;
            }
        }
        /// <summary>
        /// Updates the image source in the database to associate it with a specific record.
        /// </summary>
        public static void UpdateImgPaths(string recid, int cardid)
        {
            // Attaches the card's unattached images to a record: recid "15" for card 3 gives
            // "UPDATE ImageSource SET recid=15 WHERE recid=0 and cardid=3". There is no try, so a
            // non-numeric recid throws FormatException to the caller. A card with no recid 0 rows
            // is left unchanged.
            ConnectionHelper.ExecuteNonQuery("UPDATE ImageSource SET recid=" + NumericId(recid) + " WHERE recid=0 and cardid=" + cardid.ToString());
        }
        /// <summary>
        /// Updates the image path and its properties in the database.
        /// </summary>
        public static void UpdateImagePath(string path, string imageid, int cardid, int recid, string imagetype,
            double brightness, double contrast, double saturation, double sharpness, double chromakey,
            double transparency, double leftpoint, double toppoint, double height, double width,
            double imgleft, double imgtop, int imgheight, int imgwidth)
        {
            // Only an existing row changes. If no row matches the design, card and record, each
            // branch's UPDATE affects nothing; no row is created and no error is shown.
            try
            {
                // "Default" compares DesignId, cardid and recid against quoted text, for example
                // DesignId='4' and cardid='2' and recid='0', and stores path as text in FileName.
                if (ConnectionHelper.ActiveConnection == "Default")
                    ConnectionHelper.ExecuteNonQuery("UPDATE ImageSource SET imgheight = '" + imgheight.ToString() + "', imgwidth = '" + imgwidth.ToString() + "', ImageType='" + imagetype.Replace("'", "''") + "', "
                        + "FileName='" + path.Replace("'", "''") + "', Brightness = '" + brightness.ToString() + "', Contrast = '" + contrast.ToString() + "', Saturation = '" + saturation.ToString() + "', Sharpness = '" + sharpness.ToString() + "', ChromaKey = '" + chromakey.ToString() + "', "
                        + "Transparency = '" + transparency.ToString() + "', LeftPoint = '" + leftpoint.ToString() + "', TopPoint = '" + toppoint.ToString() + "', Height = '" + height.ToString() + "', Width = '" + width.ToString() + "', CropLeft = '" + imgleft.ToString() + "', CropTop = '" + imgtop.ToString() + "' "
                        + "WHERE DesignId='" + imageid.Replace("'", "''") + "' and cardid='" + cardid.ToString() + "' and recid='" + recid.ToString() + "'");
                else if (ConnectionHelper.ActiveConnection == "Oracle")
                {
                    // On Oracle the connection from OracleCon() is used unopened and closed after
                    // the update. The WHERE values are quoted as in the "Default" branch.
                    using (OracleConnection cn = ConnectionHelper.OracleCon())
                    {
                        using (OracleCommand cmd = new OracleCommand("UPDATE ImageSource SET imgheight = '" + imgheight.ToString() + "', imgwidth = '" + imgwidth.ToString() + "', ImageType='" + imagetype.Replace("'", "''") + "', "
                        + "FileName=:FileName, Brightness = '" + brightness.ToString() + "', Contrast = '" + contrast.ToString() + "', Saturation = '" + saturation.ToString() + "', Sharpness = '" + sharpness.ToString() + "', ChromaKey = '" + chromakey.ToString() + "', "
                        + "Transparency = '" + transparency.ToString() + "', LeftPoint = '" + leftpoint.ToString() + "', TopPoint = '" + toppoint.ToString() + "', Height = '" + height.ToString() + "', Width = '" + width.ToString() + "', CropLeft = '" + imgleft.ToString() + "', CropTop = '" + imgtop.ToString() + "' "
                        + "WHERE DesignId='" + imageid.Replace("'", "''") + "' and cardid='" + cardid.ToString() + "' and recid='" + recid.ToString() + "'", cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            // path must be base64 in this branch, because it is decoded before
                            // compression. A plain file path throws FormatException, which is
                            // caught below.
                            cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                            cn.Close();

                        }
                    }
                }
                else if (ConnectionHelper.ActiveConnection == "Access")
                {
                    // Access differs from the other branches: imgheight and imgwidth are bare
                    // numbers, and the WHERE clause uses NumericId(imageid) with unquoted card and
                    // record ids.
                    using (OleDbConnection cn = ConnectionHelper.AccessCon())
                    {
                        using (System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand("UPDATE ImageSource SET imgheight = " + imgheight.ToString() + ", imgwidth = " + imgwidth.ToString() + ", ImageType='" + imagetype.Replace("'", "''") + "', "
                        + "FileName=:FileName, Brightness = '" + brightness.ToString() + "', Contrast = '" + contrast.ToString() + "', Saturation = '" + saturation.ToString() + "', Sharpness = '" + sharpness.ToString() + "', ChromaKey = '" + chromakey.ToString() + "', "
                        + "Transparency = '" + transparency.ToString() + "', LeftPoint = '" + leftpoint.ToString() + "', TopPoint = '" + toppoint.ToString() + "', Height = '" + height.ToString() + "', Width = '" + width.ToString() + "', CropLeft = '" + imgleft.ToString() + "', CropTop = '" + imgtop.ToString() + "' "
                        + "WHERE DesignId=" + NumericId(imageid) + " and cardid=" + cardid.ToString() + " and recid=" + recid.ToString(), cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add(":FileName", OleDbType.Binary).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                            cn.Close();

                        }
                    }
                }
                else
                {
                    // The else covers "Sql Server" and any other value, binding the decoded,
                    // compressed image as @FileName.
                    using (SqlConnection cn = ConnectionHelper.sqlServerCon())
                    {
                        using (SqlCommand cmd = new SqlCommand("UPDATE ImageSource SET imgheight = '" + imgheight.ToString() + "', imgwidth = '" + imgwidth.ToString() + "', ImageType='" + imagetype.Replace("'", "''") + "', "
                        + "FileName=@FileName, Brightness = '" + brightness.ToString() + "', Contrast = '" + contrast.ToString() + "', Saturation = '" + saturation.ToString() + "', Sharpness = '" + sharpness.ToString() + "', ChromaKey = '" + chromakey.ToString() + "', "
                        + "Transparency = '" + transparency.ToString() + "', LeftPoint = '" + leftpoint.ToString() + "', TopPoint = '" + toppoint.ToString() + "', Height = '" + height.ToString() + "', Width = '" + width.ToString() + "', CropLeft = '" + imgleft.ToString() + "', CropTop = '" + imgtop.ToString() + "' "
                        + "WHERE DesignId='" + imageid.Replace("'", "''") + "' and cardid='" + cardid.ToString() + "' and recid='" + recid.ToString() + "'", cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(path));
                            cmd.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error in saving image", "Error in saving image", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Retrieves the image file path from the database based on a specific CardId.
        /// </summary>
        public static string SelectImageSource(long cardid, int recid, int fldid)
        {
            // Reads one cell from a per-card table whose name is built from cardid: cardid 12,
            // recid 4 and fldid 3 give "SELECT Field_Bg_3 FROM Card_12 WHERE recid=4". With no
            // matching row, Rows[0] throws and there is no catch. A DBNull cell comes back as an
            // empty string.
            return (ConnectionHelper.ExecuteDataSet("SELECT Field_Bg_" + fldid.ToString() + " FROM Card_" + cardid.ToString() + " WHERE recid=" + recid.ToString()).Tables[0].Rows[0][0].ToString());
        }

        /// <summary>
        /// Retrieves detailed information about an image, 
        /// including its position, size, and associated properties.
        /// </summary>
        public static DataRow SelectImageDtls(long cardid, int recid, string photoid)
        {
            // photoid is normalised by NumericId; the other ids are already integers.
            DataSet ds = ConnectionHelper.ExecuteDataSet("SELECT * FROM imageSource WHERE CardId=" + cardid.ToString() + " and recid=" + recid.ToString() + " and DesignId=" + NumericId(photoid));
            // Returns the first matching row, or null when there is none, so callers must test for
            // null.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
        }
        /// <summary>
        /// Retrieves the latest cropped image for a specific CardId and RecordId from the database.
        /// </summary>
        public static DataRow SelectCroppedImage(int cardid, int recid, int designid)
        {
            // All three ids are integers concatenated directly into the query.
            DataSet ds = ConnectionHelper.ExecuteDataSet("Select * FROM ImageSave WHERE CardId = " + cardid.ToString() + " And RecId = " + recid.ToString() + " AND DesignID=" + designid.ToString() + "");
            // Takes the last row in the order the query returns. With three matches this is
            // Rows[2]; with none the result is null.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1] : null;
        }
        /// <summary>
        /// Updates the cropped image's RecId in the ImageSave table from 0 to the specified RecordId.
        /// </summary>
        public static void UpdateCroppedImage(int cardid, int recid)
        {
            // Attaches a card's recid 0 crops to a record, as UpdateImgPaths does for ImageSource:
            // cardid 3 and recid 15 give "UPDATE ImageSave SET RecId = 15 WHERE RecId = 0 and
            // CardId=3".
            ConnectionHelper.ExecuteNonQuery("UPDATE ImageSave SET  RecId = " + recid.ToString() + " WHERE RecId = 0 and CardId=" + cardid.ToString() + "");
        }

        /// <summary>
        /// Saves the edited details of an image in the database.
        /// </summary>
        public static void SaveImageCrop(DataRow row, string filename)
        {
            // This lookup makes the method an upsert keyed on the row's CardId, RecId and
            // DesignID: it decides between the UPDATE branches below and the INSERT branches
            // further down. The row must carry every column the statements name, or its indexer
            // throws ArgumentException.
            using (DataSet ds = ConnectionHelper.ExecuteDataSet("Select * FROM ImageSave WHERE CardId = " + row["CardId"].ToString() + " And RecId = " + row["RecId"].ToString() + " AND DesignID=" + row["DesignID"].ToString() + ""))
            {
                // Any match, even several, leads to an UPDATE that rewrites every matching row.
                // Zero rows lead to the INSERT branches.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (ConnectionHelper.ActiveConnection == "Oracle")
                    {
                        using (OracleConnection cn = ConnectionHelper.OracleCon())
                        {
                            using (OracleCommand cmd = new OracleCommand("UPDATE ImageSave SET FileName = :FileName, ImageType = '" + row["ImageType"].ToString().Replace("'", "''") + "', Transparency = '" + row["Transparency"].ToString() + "', ChromaKey = '" + row["ChromaKey"].ToString() + "', Sharpness = '" + row["Sharpness"].ToString() + "', Saturation = '" + row["Saturation"].ToString() + "', Contrast = '" + row["Contrast"].ToString() + "', Brightness = '" + row["Brightness"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString() + "', Toppoint = '" + row["Toppoint"].ToString() + "', Height = '" + row["Height"].ToString() + "', Width = '" + row["Width"].ToString() + "', CropTop = '" + row["CropTop"].ToString() + "', CropLeft = '" + row["CropLeft"].ToString() + "', ImgHeight='" + row["ImgHeight"].ToString() + "', ImgWidth='" + row["ImgWidth"].ToString() + "' WHERE CardId = " + row["CardId"].ToString() + " And RecId = " + row["RecId"].ToString() + " AND DesignId=" + row["DesignId"].ToString() + "", cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                // The cast requires the row's FileName to be a byte array. There
                                // is no fallback here, so a DBNull or string value throws
                                // InvalidCastException out of the method, which has no try.
                                cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ((byte[])row["FileName"]);
                                cmd.ExecuteNonQuery();
                                cmd.Connection.Close();
                            }
                        }
                    }
                    else if (ConnectionHelper.ActiveConnection == "Access")
                    {
                        using (OleDbConnection cn = ConnectionHelper.AccessCon())
                        {

                            using (OleDbCommand cmd = new OleDbCommand("UPDATE ImageSave SET FileName = :FileName, ImageType = '" + row["ImageType"].ToString().Replace("'", "''") + "', Transparency = '" + row["Transparency"].ToString() + "', ChromaKey = '" + row["ChromaKey"].ToString() + "', Sharpness = '" + row["Sharpness"].ToString() + "', Saturation = '" + row["Saturation"].ToString() + "', Contrast = '" + row["Contrast"].ToString() + "', Brightness = '" + row["Brightness"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString() + "', Toppoint = '" + row["Toppoint"].ToString() + "', Height = '" + row["Height"].ToString() + "', Width = '" + row["Width"].ToString() + "', CropTop = '" + row["CropTop"].ToString() + "', CropLeft = '" + row["CropLeft"].ToString() + "', ImgHeight='" + row["ImgHeight"].ToString() + "', ImgWidth='" + row["ImgWidth"].ToString() + "' WHERE CardId = " + row["CardId"].ToString() + " And RecId = " + row["RecId"].ToString() + " AND DesignId=" + row["DesignId"].ToString() + "", cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.Parameters.Add(":FileName", OleDbType.Binary).Value = ((byte[])row["FileName"]);
                                cmd.ExecuteNonQuery();
                                cmd.Connection.Close();
                            }
                        }
                    }
                    else if (ConnectionHelper.ActiveConnection == "Default")
                    {
                        // Under "Default" the row's FileName is written as text with its quotes
                        // doubled.
                        ConnectionHelper.ExecuteNonQuery("UPDATE ImageSave SET FileName = '" + row["FileName"].ToString().Replace("'", "''") + "', ImageType = '" + row["ImageType"].ToString().Replace("'", "''") + "', Transparency = '" + row["Transparency"].ToString() + "', ChromaKey = '" + row["ChromaKey"].ToString() + "', Sharpness = '" + row["Sharpness"].ToString() + "', Saturation = '" + row["Saturation"].ToString() + "', Contrast = '" + row["Contrast"].ToString() + "', Brightness = '" + row["Brightness"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString() + "', Toppoint = '" + row["Toppoint"].ToString() + "', Height = '" + row["Height"].ToString() + "', Width = '" + row["Width"].ToString() + "', CropTop = '" + row["CropTop"].ToString() + "', CropLeft = '" + row["CropLeft"].ToString() + "', ImgHeight='" + row["ImgHeight"].ToString() + "', ImgWidth='" + row["ImgWidth"].ToString() + "' WHERE CardId = " + row["CardId"].ToString() + " And RecId = " + row["RecId"].ToString() + " AND DesignId=" + row["DesignId"].ToString() + "");
                    }
                    else
                    {
                        using (SqlConnection cn = ConnectionHelper.sqlServerCon())
                        {
                            using (SqlCommand cmd = new SqlCommand("UPDATE ImageSave SET FileName = @FileName, ImageType = '" + row["ImageType"].ToString().Replace("'", "''") + "', Transparency = '" + row["Transparency"].ToString() + "', ChromaKey = '" + row["ChromaKey"].ToString() + "', Sharpness = '" + row["Sharpness"].ToString() + "', Saturation = '" + row["Saturation"].ToString() + "', Contrast = '" + row["Contrast"].ToString() + "', Brightness = '" + row["Brightness"].ToString() + "', LeftPoint = '" + row["LeftPoint"].ToString() + "', Toppoint = '" + row["Toppoint"].ToString() + "', Height = '" + row["Height"].ToString() + "', Width = '" + row["Width"].ToString() + "', CropTop = '" + row["CropTop"].ToString() + "', CropLeft = '" + row["CropLeft"].ToString() + "', ImgHeight='" + row["ImgHeight"].ToString() + "', ImgWidth='" + row["ImgWidth"].ToString() + "' WHERE CardId = " + row["CardId"].ToString() + " And RecId = " + row["RecId"].ToString() + " AND DesignId=" + row["DesignId"].ToString() + "", cn))
                            {
                                // The SQL Server update binds FileName as SqlDbType.Image.
                                // CommandType is left at its default, which for SqlCommand is
                                // Text.
                                cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = ((byte[])row["FileName"]);
                                cmd.ExecuteNonQuery();
                                cn.Close();
                            }
                        }
                    }
                }
                else if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                {
                    // With no matching row, Oracle inserts a new ImageSave row on a connection
                    // taken straight from OracleCon(). Only the command is in a using block; the
                    // connection is closed through cmd.Connection after the insert.
                    using (OracleCommand cmd = new OracleCommand("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, ImgWidth)" + "VALUES(:filename, '" + row["ImageType"].ToString().Replace("'", "''") + "', '" + row["Transparency"].ToString() + "', '" + row["ChromaKey"].ToString() + "', '" + row["Sharpness"].ToString() + "', '" + row["Saturation"].ToString() + "', '" + row["Contrast"].ToString() + "', '" + row["Brightness"].ToString() + "', '" + row["LeftPoint"].ToString() + "', '" + row["Toppoint"].ToString() + "', '" + row["Height"].ToString() + "', '" + row["Width"].ToString() + "', '" + row["CropTop"].ToString() + "', '" + row["CropLeft"].ToString() + "', " + row["DesignID"].ToString() + ", " + row["CardID"].ToString() + ", " + row["RecId"].ToString() + ", " + row["ImgHeight"].ToString() + ", " + row["ImgWidth"].ToString() + ")", ConnectionHelper.OracleCon()))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(":filename", OracleType.Blob).Value = ((byte[])row["FileName"]);
                        cmd.ExecuteNonQuery();
                        cmd.Connection.Close();
                    }
                }
                else if (ConnectionHelper.ActiveConnection.Equals("Access"))
                {
                    using (OleDbCommand cmd = new OleDbCommand("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, ImgWidth)" + "VALUES(:filename, '" + row["ImageType"].ToString().Replace("'", "''") + "', '" + row["Transparency"].ToString() + "', '" + row["ChromaKey"].ToString() + "', '" + row["Sharpness"].ToString() + "', '" + row["Saturation"].ToString() + "', '" + row["Contrast"].ToString() + "', '" + row["Brightness"].ToString() + "', '" + row["LeftPoint"].ToString() + "', '" + row["Toppoint"].ToString() + "', '" + row["Height"].ToString() + "', '" + row["Width"].ToString() + "', '" + row["CropTop"].ToString() + "', '" + row["CropLeft"].ToString() + "', " + row["DesignID"].ToString() + ", " + row["CardID"].ToString() + ", " + row["RecId"].ToString() + ", " + row["ImgHeight"].ToString() + ", " + row["ImgWidth"].ToString() + ")", ConnectionHelper.AccessCon()))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(":filename", OracleType.Blob).Value = ((byte[])row["FileName"]);
                        cmd.ExecuteNonQuery();
                        cmd.Connection.Close();
                    }
                }
                else if (ConnectionHelper.ActiveConnection == "Default")
                {
                    // The "Default" insert writes FileName as quoted text and leaves the ids,
                    // ImgHeight and ImgWidth bare.
                    ConnectionHelper.ExecuteNonQuery("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, ImgWidth)" + "VALUES('" + row["FileName"].ToString().Replace("'", "''") + "', '" + row["ImageType"].ToString().Replace("'", "''") + "', '" + row["Transparency"].ToString() + "', '" + row["ChromaKey"].ToString() + "', '" + row["Sharpness"].ToString() + "', '" + row["Saturation"].ToString() + "', '" + row["Contrast"].ToString() + "', '" + row["Brightness"].ToString() + "', '" + row["LeftPoint"].ToString() + "', '" + row["Toppoint"].ToString() + "', '" + row["Height"].ToString() + "', '" + row["Width"].ToString() + "', '" + row["CropTop"].ToString() + "', '" + row["CropLeft"].ToString() + "', " + row["DesignID"].ToString() + ", " + row["CardID"].ToString() + ", " + row["RecId"].ToString() + ", " + row["ImgHeight"].ToString() + ", " + row["ImgWidth"].ToString() + ")");
                }
                else
                {
                    // Any other value, including "Sql Server", inserts with @filename bound as
                    // SqlDbType.Image from the row's byte array.
                    using (SqlCommand cmd = new SqlCommand("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, ImgWidth)" + "VALUES(@filename, '" + row["ImageType"].ToString().Replace("'", "''") + "', '" + row["Transparency"].ToString() + "', '" + row["ChromaKey"].ToString() + "', '" + row["Sharpness"].ToString() + "', '" + row["Saturation"].ToString() + "', '" + row["Contrast"].ToString() + "', '" + row["Brightness"].ToString() + "', '" + row["LeftPoint"].ToString() + "', '" + row["Toppoint"].ToString() + "', '" + row["Height"].ToString() + "', '" + row["Width"].ToString() + "', '" + row["CropTop"].ToString() + "', '" + row["CropLeft"].ToString() + "', " + row["DesignID"].ToString() + ", " + row["CardID"].ToString() + ", " + row["RecId"].ToString() + ", " + row["ImgHeight"].ToString() + ", " + row["ImgWidth"].ToString() + ")", ConnectionHelper.sqlServerCon()))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@filename", SqlDbType.Image).Value = ((byte[])row["FileName"]);
                        cmd.ExecuteNonQuery();
                        cmd.Connection.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Saves the default image for a specific card design to the database.
        /// </summary>
        public static void DefaultImageSave(string filename, string imgtype, int cardid, int designid, int recid)
        {
            // Replaces the design's ImageSave row with default values. The delete and the insert
            // both use SQLiteCommand objects on sqlCon(), whatever ActiveConnection is.
            ConnectionHelper.ExecuteNonQuery(new SQLiteCommand("Delete from ImageSave WHERE DesignID = " + designid + " AND CardID = " + cardid.ToString() + " AND RecId = " + recid + "", ConnectionHelper.sqlCon()));
            // The fixed values set Transparency and Saturation to '1', and ChromaKey, Sharpness,
            // Contrast, Brightness, LeftPoint and Toppoint to '0'. The statement is left open here
            // and completed by one of the two branches below.
            string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, ImgWidth)" +
                    "VALUES('" + filename.Replace("'", "''") + "', '" + imgtype.Replace("'", "''") + "', '1', '0', '0', '1', '0', '0', '0', '0',");

            SQLiteCommand cmd;
            // Height and Width come from the file itself when it exists. An 800 by 600 file gives
            // Height '600', Width '800', CropTop and CropLeft '0', ImgHeight '600' and ImgWidth
            // '800'.
            if (File.Exists(filename))
            {
                // Image.FromFile keeps the file open until the image is disposed, so the using
                // block releases it as soon as the size is read. A file that exists but is not an
                // image throws out of this method.
                using (Image bmp = Image.FromFile(filename))
                {
                    str = (str + "'" + bmp.Height.ToString() + "','" + bmp.Width.ToString() + "','0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",'" + bmp.Height.ToString() + "','" + bmp.Width.ToString() + "')");
                }

            }
            else
            {
                // A missing file still gets a row, with all four size columns set to '0'.
                str = (str + "'0','0','0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",'0','0')");
            }
            // The finished statement runs through ConnectionHelper.ExecuteNonQuery(SQLiteCommand).
            cmd = new SQLiteCommand(str, ConnectionHelper.sqlCon());
            cmd.CommandType = CommandType.Text;
            ConnectionHelper.ExecuteNonQuery(cmd);
        }



        /// <summary>
        /// Instance overload that replaces the design's ImageSave row with default values,
        /// branching on ActiveConnection. In the Oracle, Access and SQL Server branches, filename
        /// serves twice: as a path for File.Exists and Image.FromFile to get the size, and as
        /// base64 decoded into the FileName bytes. Under "Default" it is stored as text.
        /// </summary>
        public void DefaultImageSave(string filename, string imgtype, int cardid, int designid, int recid, bool import)
        {
            // The old row is removed first, through a SQLiteCommand on sqlCon(), before any branch
            // runs.
            ConnectionHelper.ExecuteNonQuery(new SQLiteCommand("Delete from ImageSave WHERE DesignID = " + designid + " AND CardID = " + cardid.ToString() + " AND RecId = " + recid + "", ConnectionHelper.sqlCon()));
            if (ConnectionHelper.ActiveConnection == "Oracle")
            {
                using (OracleConnection cn = ConnectionHelper.OracleCon())
                {
                    // Unlike the static overload, this one appends Height, Width, ImgHeight and
                    // ImgWidth as bare numbers rather than quoted ones.
                    string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                        "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                        "ImgWidth)VALUES(:FileName, '" + imgtype.Replace("'", "''") + "', '1', '0', '0', '1', '0', '0', '0', '0',");
                    if (File.Exists(filename))
                    {
                        using (Image bmp = Image.FromFile(filename))
                        {
                            str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                            recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                            bmp.Dispose();
                        }
                    }
                    else
                    {
                        str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                    }


                    using (OracleCommand cmd = new OracleCommand(str, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // filename is decoded here as base64. A string that is not valid base64
                        // throws FormatException, and since this overload has no try, it reaches
                        // the caller after the delete has already run.
                        cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(filename));
                        cmd.ExecuteNonQuery();
                        cn.Close();
                    }
                }
            }
            else if (ConnectionHelper.ActiveConnection == "Access")
            {
                using (OleDbConnection cn = ConnectionHelper.AccessCon())
                {
                    string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                        "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                        "ImgWidth)VALUES(:FileName, '" + imgtype.Replace("'", "''") + "', '1', '0', '0', '1', '0', '0', '0', '0',");
                    if (File.Exists(filename))
                    {
                        using (Image bmp = Image.FromFile(filename))
                        {
                            str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                            recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                            bmp.Dispose();
                        }
                    }
                    else
                    {
                        str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                    }


                    using (OleDbCommand cmd = new OleDbCommand(str, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.Add(":FileName", System.Data.OleDb.OleDbType.Binary).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(filename));
                        cmd.ExecuteNonQuery();
                        cn.Close();
                    }
                }
            }
            else if (ConnectionHelper.ActiveConnection == "Default")
            {
                // "Default" binds FileName as a named parameter of type DbType.String that holds
                // filename itself.
                string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                    "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                    "ImgWidth)VALUES(@FileName, '" + imgtype.Replace("'", "''") + "', '1', '0', '0', '1', '0', '0', '0', '0',");
                SQLiteCommand cmd;
                if (File.Exists(filename))
                {
                    using (Image bmp = Image.FromFile(filename))
                    {
                        str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                        recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                        bmp.Dispose();
                    }
                }
                else
                {
                    str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                }
                cmd = new SQLiteCommand(str, ConnectionHelper.sqlCon());
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("@FileName", DbType.String).Value = filename;
                // This SQLite command runs directly on the connection from sqlCon(), not through
                // ConnectionHelper, so that connection must already be open.
                cmd.ExecuteNonQuery();
            }
            else
            {
                string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                    "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                    "ImgWidth)VALUES(@FileName, '" + imgtype.Replace("'", "''") + "', '1', '0', '0', '1', '0', '0', '0', '0',");
                SqlCommand cmd;
                if (File.Exists(filename))
                {
                    using (Image bmp = Image.FromFile(filename))
                    {
                        str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                        recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                        bmp.Dispose();
                    }
                }
                else
                {
                    str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                }
                // The else covers "Sql Server" and any other value, binding the decoded,
                // compressed filename as SqlDbType.Image.
                cmd = new SqlCommand(str, ConnectionHelper.sqlServerCon());
                // The stacked using blocks dispose both the command and the connection it was
                // created with, once the insert has run.
                using (cmd.Connection)
                using (cmd)
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add("@FileName", SqlDbType.Image).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(filename));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Variant that measures the image from base64 data, rather than from a file, under Oracle
        /// and Access. The outer level catches only OutOfMemoryException, which is what
        /// System.Drawing raises for data it cannot read as an image. Other failures reach the
        /// caller, such as malformed base64 at the binding step.
        /// </summary>
        public void DefaultImageSave(string filename, string imgtype, int cardid, int designid, int recid, int imagewidth, int imageheight)
        {
            try
            {
                // Unlike the other overloads, the delete here is plain SQL text passed to
                // ConnectionHelper.ExecuteNonQuery(string).
                ConnectionHelper.ExecuteNonQuery("Delete from ImageSave WHERE DesignID = " + designid + " AND CardID = " + cardid.ToString() + " AND RecId = " + recid + "");
                if (ConnectionHelper.ActiveConnection == "Oracle")
                {
                    string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                        "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                        "ImgWidth)VALUES(:FileName, '" + imgtype.Replace("'", "''") + "','1', '0', '0', '1', '0', '0', '0', '0',");
                    // The inner try guards only the size measurement. An empty filename, malformed
                    // base64 and unreadable image data all fall back to zero sizes, so the insert
                    // still runs.
                    try
                    {
                        if (!filename.Equals(""))
                        {
                            // filename is decoded into a MemoryStream, and Image.FromStream reads
                            // its dimensions. A 300 wide, 200 high image appends
                            // "200,300,'0','0',..." because height comes first.
                            using (MemoryStream mStream = new MemoryStream(Convert.FromBase64String(filename)))
                            {
                                using (Image bmp = Image.FromStream(mStream))
                                {
                                    str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                                    recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                                    bmp.Dispose();
                                }
                            }
                        }
                        else
                        {
                            str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                        }

                    }
                    catch
                    {
                        // Zero sizes are used after a failed measurement. The statement stays well
                        // formed because this tail matches the success case column for column.
                        str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                    }

                    using (OracleConnection cn = ConnectionHelper.OracleCon())
                    {
                        // The command runs on cn, which is closed here.
                        using (OracleCommand cmd = new OracleCommand(str, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            // The bytes are decoded again for binding. Malformed base64 that fell
                            // back to zero sizes above now throws FormatException, which the outer
                            // catch does not handle; an empty filename decodes to an empty byte
                            // array.
                            cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(filename));
                            cmd.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                }
                else if (ConnectionHelper.ActiveConnection == "Access")
                {
                    string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                      "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                      "ImgWidth)VALUES(:FileName, '" + imgtype.Replace("'", "''") + "','1', '0', '0', '1', '0', '0', '0', '0',");
                    try
                    {
                        if (!filename.Equals(""))
                        {
                            using (MemoryStream mStream = new MemoryStream(Convert.FromBase64String(filename)))
                            {
                                using (Image bmp = Image.FromStream(mStream))
                                {
                                    str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                                    recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                                    bmp.Dispose();
                                }
                            }
                        }
                        else
                        {
                            str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                        }

                    }
                    catch
                    {
                        str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                    }

                    using (OleDbConnection cn = ConnectionHelper.AccessCon())
                    {
                        using (OleDbCommand cmd = new OleDbCommand(str, cn))
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.Parameters.Add(":FileName", OracleType.Blob).Value = ViewModel.ControlToImage.Compress(Convert.FromBase64String(filename));
                            cmd.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                }
                else
                {
                    // Every other ActiveConnection, "Default" and SQL Server alike, stores
                    // filename as quoted text and measures it as a file path.
                    string str = ("INSERT INTO ImageSave(FileName, ImageType, Transparency, ChromaKey, Sharpness, Saturation, " +
                        "Contrast, Brightness, LeftPoint, Toppoint, Height, Width, CropTop, CropLeft, DesignID, CardID, RecId, ImgHeight, " +
                        "ImgWidth)VALUES('" + filename.Replace("'", "''") + "', '" + imgtype.Replace("'", "''") + "','1', '0', '0', '1', '0', '0', '0', '0',");
                    // File.Exists decides the sizes, and a missing file gives zeros. A file that
                    // exists but is not an image makes Image.FromFile throw OutOfMemoryException,
                    // which is caught below, so no row is inserted after the delete.
                    if (File.Exists(filename))
                    {
                        using (Image bmp = Image.FromFile(filename))
                        {
                            str = (str + "" + bmp.Height.ToString() + "," + bmp.Width.ToString() + ",'0','0'," + designid.ToString() + "," + cardid.ToString() + "," +
                            recid.ToString() + "," + bmp.Height.ToString() + "," + bmp.Width.ToString() + ")");
                            bmp.Dispose();
                        }
                    }
                    else
                    {
                        str = (str + "0,0,'0','0'," + designid.ToString() + "," + cardid.ToString() + "," + recid.ToString() + ",0,0)");
                    }
                    // The insert runs through ConnectionHelper.ExecuteNonQuery with a
                    // SQLiteCommand on sqlCon().
                    ConnectionHelper.ExecuteNonQuery(new SQLiteCommand(str, ConnectionHelper.sqlCon()));
                }
            }
            catch (OutOfMemoryException ex)
            {

            }
        }
        /// <summary>
        /// Converts a byte array to a Bitmap and saves the image to the specified file path.
        /// </summary>
        public static string GetBitmapFromByte(byte[] b, string savepath)
        {
            // "0#0" is what callers get back when decoding or saving fails, because the catch
            // discards the exception.
            string size = "0#0";
            try
            {

                // The stream wraps b directly and is stored in the static field m. A null b makes
                // the MemoryStream constructor throw, which yields "0#0".
                using (m = new MemoryStream(b))
                {
                    // A Bitmap built from a stream needs that stream open for its whole lifetime.
                    // That is why Save and the size read both happen inside the using blocks,
                    // before m is closed.
                    using (bmp = new Bitmap(m))
                    {
                        // Saving comes before the size is read. A failed save, such as a missing
                        // folder in savepath, therefore also ends in "0#0" even though the bytes
                        // decoded.
                        bmp.Save(savepath);

                        // Width comes first: a 640 by 480 image gives "640#480".
                        size = bmp.Width.ToString() + "#" + bmp.Height.ToString();
                        m.Close();
                        m.Dispose();
                        bmp.Dispose();
                        bmp = null;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return size;

        }

        /// <summary>
        /// Converts a byte array to a Bitmap and returns the dimensions of the image.
        /// </summary>
        public static string GetBitmapFromByte(byte[] b)
        {
            // Works the same way as the saving overload but only measures; no file is written.
            // Undecodable or null bytes give "0#0".
            string size = "0#0";
            try
            {
                using (m = new MemoryStream(b))
                {
                    using (bmp = new Bitmap(m))
                    {
                        // Width comes before height here too, so both overloads can be split on
                        // '#' in the same way.
                        size = bmp.Width.ToString() + "#" + bmp.Height.ToString();
                        m.Close();
                        m.Dispose();
                        bmp.Dispose();
                        bmp = null;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return size;

        }

        /// <summary>
        /// For each ImageSave row of the card and record, copies its FileName into the matching
        /// ImageSource row. Under "Default" the text is copied unchanged. Under other connections,
        /// a FileName that names an existing file is loaded and re-encoded to base64 text; any
        /// other value leaves that ImageSource row as it was.
        /// </summary>
        internal static void UpdateImageSources(long CardID, string RecordId)
        {
            // RecordId goes through NumericId, so a non-numeric value throws before any row is
            // read; this method has no try.
            using (DataSet ds = ConnectionHelper.ExecuteDataSet("SELECT * FROM ImageSave WHERE CardID=" + CardID.ToString() + " AND RecId=" + NumericId(RecordId) + ""))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (ConnectionHelper.ActiveConnection == "Default")
                    {
                        using (SQLiteConnection con = ConnectionHelper.sqlCon())
                        {
                            // The command is built on a fresh SQLiteConnection from sqlCon(),
                            // which the using disposes after
                            // ConnectionHelper.ExecuteNonQuery(SQLiteCommand) has taken the
                            // command. The row is matched by record, card and the saved row's
                            // DesignId.
                            using (SQLiteCommand cmd = new SQLiteCommand("UPDATE imageSource SET FileName = '" + row["FileName"].ToString().Replace("'", "''") + "' WHERE RecId=" + NumericId(RecordId) + " and CardID=" + CardID.ToString() + " and DesignId = " + row["DesignId"].ToString() + "", con))
                            {
                                ConnectionHelper.ExecuteNonQuery(cmd);
                            }
                        }
                    }
                    else
                    {
                        // Only paths that exist on disk are re-encoded. FileName values that are
                        // not file paths, such as stored bytes, are skipped.
                        if (File.Exists(row["FileName"].ToString()))
                        {
                            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                            BitmapImage bmp = new BitmapImage();
                            bmp.BeginInit();
                            // BitmapCacheOption.OnLoad makes EndInit read the whole file into
                            // memory, so the file is not held open afterwards. new Uri needs an
                            // absolute path; a relative one throws UriFormatException.
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.UriSource = new Uri(row["FileName"].ToString());
                            bmp.EndInit();
                            img1.Source = bmp;
                            // The format follows the lowercased file ending: jpg gives Jpeg, png
                            // Png, gif Gif, bmp Bmp, tif Tiff, and anything else Jpeg.
                            // "photo.jpeg" and "scan.tiff" match neither "jpg" nor "tif", so both
                            // fall through to Jpeg.
                            System.Drawing.Imaging.ImageFormat imgformattoSaveIn = row["FileName"].ToString().ToLower().EndsWith("jpg") ? System.Drawing.Imaging.ImageFormat.Jpeg : row["FileName"].ToString().ToLower().EndsWith("png") ? System.Drawing.Imaging.ImageFormat.Png : row["FileName"].ToString().ToLower().EndsWith("gif") ? System.Drawing.Imaging.ImageFormat.Gif : row["FileName"].ToString().ToLower().EndsWith("bmp") ? System.Drawing.Imaging.ImageFormat.Bmp : row["FileName"].ToString().ToLower().EndsWith("tif") ? System.Drawing.Imaging.ImageFormat.Tiff : System.Drawing.Imaging.ImageFormat.Jpeg;

                            // DataEntryViewModel.ImageToBase64 turns the image control into text
                            // in the chosen format. The result is written into FileName as quoted
                            // text with its quotes doubled.
                            ConnectionHelper.ExecuteNonQuery("UPDATE imageSource SET FileName = '" + ViewModel.DataEntryViewModel.ImageToBase64(img1, imgformattoSaveIn).Replace("'", "''") + "' WHERE RecId=" + NumericId(RecordId) + " and CardID=" + CardID.ToString() + " and DesignId = " + row["DesignId"].ToString() + "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Normalises an id string to the digits of a long, so values spliced into SQL are plain
        /// integers: "0042" becomes "42", "-5" stays "-5", and surrounding spaces are dropped.
        /// Null, non-numeric and out-of-range text throw ArgumentNullException, FormatException or
        /// OverflowException, which each caller either catches or lets through.
        /// </summary>
        private static string NumericId(string value)
        {
            return long.Parse(value).ToString();
        }
    }
}
