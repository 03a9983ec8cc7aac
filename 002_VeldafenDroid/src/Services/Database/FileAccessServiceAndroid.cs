/*
 * Builds the SQLite file path by joining the database name onto the Personal special folder, then
 * logs it. Called with one argument, Path.Combine returns that folder unchanged.
 */
using Veldafen.Services.Database;
using System;
using System.IO;

namespace Veldafen.Droid.Services.Database
{
	public class FileAccessServiceAndroid : IFileAccessService
	{
		public string GetSqlLiteDatabasePath(string databaseName)
		{
			var docFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string libFolder = Path.Combine(docFolder);
			string path = Path.Combine(libFolder, databaseName);

			System.Console.WriteLine(
				"**** " + GetType().Name + ".GetSqlLiteDatabasePath: returning [" + path + "]");

			return path;
		}
	}
}
