/*
 * Runs a one-shot updater window. When the form loads, it downloads a zip package into the
 * application's startup folder, extracts it over that folder, then starts the main program and
 * closes. Download reports errors only through message boxes, so frm_Load judges success by
 * whether the zip file exists on disk. UnpackFiles returns false on any exception, and either
 * failure opens a download page in the browser for a manual update.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Net;

using ICSharpCode.SharpZipLib.Zip;

namespace sqbSoftUpdae
{
	public class frm : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}


		private void frm_Load(object sender, System.EventArgs e)
		{
			// The form is shown first so its title is visible while the download and extraction
			// block inside Load.
			this.Show();
			Download("https://www.updates.example/download/update.zip",Application.StartupPath);
			bool   rsl=File.Exists(Application.StartupPath+"\\update.zip");
			if(!rsl)
			{
				MessageBox.Show("系统自动下载升级包失败，请手工下载完成升级","提示:");
				Process.Start("https://www.updates.example/download.aspx");
			}
			else
			{
				rsl=UnpackFiles(Application.StartupPath+"\\update.zip",Application.StartupPath);             
				if(!rsl)
				{
					MessageBox.Show("系统自动升级失败，请关闭正在运行的软件重试一次，或手工下载升级包完成升级","提示:");
					Process.Start("https://www.updates.example/download.aspx");
				}
			}
			// The main program is started after a short pause, whatever the outcome of the update.
			Thread.Sleep(1500);
			Process.Start(Application.StartupPath+"\\淘宝省钱宝.exe");
			Close();
		}
		private void Download(string URL, string Dir) 
		{ 
			WebClient myWebClient=new WebClient(); 
			// The local file name is the text after the last slash, so a URL ending in /update.zip
			// gives update.zip, which frm_Load then looks for.
			string FileName = URL.Substring(URL.LastIndexOf("/") + 1); 
			string FilePath = Dir + "\\" + FileName; 
			try
			{
				WebRequest.Create(URL); 
			}
			catch (Exception e)
			{
				MessageBox.Show("升级失败请重试","提示");
			}
			try
			{
				myWebClient.DownloadFile(URL,FilePath); 
			}
			catch (Exception e)
			{
				MessageBox.Show("升级失败请重试","提示");
			}

		}
		private bool UnpackFiles(string file, string dir)
		{
			ZipInputStream s = null;
			//解压文件夹里的文件时的创建文件流对象
			FileStream streamWriter = null;
			try
			{
				// The folder is normalized to backslashes with a trailing separator so that
				// baseDir works as a full-path prefix in the containment check below.
				dir = dir.Replace("/", "\\");
				if (!dir.EndsWith("\\")) dir += "\\";
				string baseDir = Path.GetFullPath(dir);

				//生成解压流对象
				s = new ZipInputStream(File.OpenRead(file));

				//解压出来的文件或文件夹的完整路径
				string pathToCreate;

				//解压出来的文件或文件夹
				ZipEntry theEntry;
				//首先判断解压包中是否生成了当前应用程序的执行文件，
				//如果生成了，则跳过该文件的解压缩操作，因为，当前应用程序正在执行，文件是不能被解压缩覆盖的，会发生错误。
				while ((theEntry = s.GetNextEntry()) != null)
				{
					string directorypath=Path.GetDirectoryName(theEntry.Name);
					string fLocalName=Path.GetFileName(theEntry.Name);
					// Matching is on the file name alone, so an entry with this name in any
					// subfolder is also skipped when the file exists in the startup folder.
					if (fLocalName == "update.exe")
					{
						if (File.Exists(Application.StartupPath+"\\update.exe")) { continue; }
					}
					if(fLocalName=="ICSharpCode.SharpZipLib.dll")
					{
						if (File.Exists(Application.StartupPath+"\\ICSharpCode.SharpZipLib.dll")) { continue; }
					}
					string targetPath = Path.GetFullPath(dir + theEntry.Name);
					// Entries whose resolved path falls outside the target folder, such as
					// "..\x.dll", are skipped.
					if (!targetPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)) { continue; }
					pathToCreate = directorypath;

					//判断压缩包里的该文件所在的目录结构是否存在，即判断已经解压出来的目录中是否存在压缩包的目录结构
					if (pathToCreate != String.Empty)
						Directory.CreateDirectory(dir + pathToCreate);
					
					//如果fLocalName不为空，则创建文件
					if(fLocalName!=String.Empty)
					{
						streamWriter = File.Create(dir + theEntry.Name);
						int size = 2048;
						byte[] data = new byte[size];
						while (true)
						{
							// Read returns 0 at the end of the current entry, so this loop copies
							// exactly one entry in chunks of up to 2048 bytes.
							size = s.Read(data, 0, data.Length);
							if (size > 0)
							{
								streamWriter.Write(data, 0, size);
							}
							else
							{
								break;
							}
						}

						streamWriter.Close();
					}					
				}
				s.Close();
				return true;
			}
			catch (System.Exception e)
			{
				// Closes whichever streams were opened before the failure; returning false makes
				// frm_Load show the manual-update message.
				if (streamWriter != null) streamWriter.Close();
				if (s != null) s.Close();
				return false;
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Besides setting the layout, this wires frm_Load to the Load event, which is what starts
		/// the whole update.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// frm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 48);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frm";
			this.ShowIcon = false;
			this.Text = "正在升级...请稍候...";
			this.Load += new System.EventHandler(this.frm_Load);
			this.ResumeLayout(false);

		}
	

		

	}
}
