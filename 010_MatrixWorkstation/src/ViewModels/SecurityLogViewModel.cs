/*
 * Reads every row of the SecurityLog table in the configured security log database file into a
 * bindable collection when LoadCommand runs. Reading happens only if the file exists and the view
 * permission allows both viewing and opening. Errors are logged rather than thrown, and the
 * database is closed and disposed whether or not reading succeeded.
 */
using System;
using System.IO;
using Matrix.Common.Db;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
		internal sealed class SecurityLogViewModel : BindableBase
		{
				public ViewPermission ViewPermission { get; }

				public DelegateCommand LoadCommand { get; }

				private string StrSecurityLogDB { get; set; }

				private DaoDatabase SecurityLogDB { get; set; }

				private ObservableCollection<SecurityLogDetails> _SecurityLogsCollection;

				public ObservableCollection<SecurityLogDetails> SecurityLogsCollection
				{
						get
						{
								return _SecurityLogsCollection;
						}
						set
						{
								SetProperty(ref _SecurityLogsCollection, value);
						}
				}

				private IMatrixFileSystem MatrixFileSystem { get; set; }

				public SecurityLogViewModel(ViewPermission viewPermission, IMatrixFileSystem matrixFileSystem)
				{
						MatrixFileSystem = matrixFileSystem;
						this.ViewPermission = viewPermission;

						LoadCommand = new DelegateCommand(Load);
				}

				private void Load()
				{
						try
						{
								if (File.Exists(MatrixFileSystem.LiveData.ConfigurationSystem.SecurityLogDbFile) && ViewPermission.CanView && ViewPermission.CanOpen)
								{
										StrSecurityLogDB = DecryptConfiguration.Decrypt("matrixDbPw");
										SecurityLogDB = new DaoDatabase(MatrixFileSystem.LiveData.ConfigurationSystem.SecurityLogDbFile, StrSecurityLogDB);
										SecurityLogDB.Open();
										// A new collection is assigned rather than cleared, so
										// SetProperty raises a change notification and the view
										// rebinds to the freshly read rows.
										SecurityLogsCollection = new ObservableCollection<SecurityLogDetails>();
										using (var recordset = SecurityLogDB.GetRecordset("SELECT * FROM [SecurityLog]"))
										{
												// Rows are read forward until IsEof, with MoveNext
												// at the end of each pass; every column, TimeStamp
												// included, is stored as text through ToString.
												while (!recordset.IsEof)
												{
														SecurityLogDetails objSecurityLogDetails = new SecurityLogDetails()
														{
																User = recordset["User"].ToString(),
																Description = recordset["Description"].ToString(),
																TimeStamp = recordset["TimeStamp"].ToString(),
																Category = recordset["Category"].ToString()
														};
														SecurityLogsCollection.Add(objSecurityLogDetails);
														recordset.MoveNext();
												}
										}
								}
						}
						catch (Exception ex)
						{
								LoggerProvider.Current.Log(ex);
						}
						finally
						{
								// The null-conditional calls cover the case where no database
								// object was ever created, such as when the checks above fail on
								// the first load.
								SecurityLogDB?.Close();
								SecurityLogDB?.Dispose();
						}
				}
		}
}
