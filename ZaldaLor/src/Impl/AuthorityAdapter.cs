/*
 * Registers the user in a course group on a REST course service and keeps the board saved there.
 * Start checks the service address and runs the connection work on a task. The task polls until
 * the service reports connected. It then creates the group as chief when none exists, or joins the
 * existing group and redraws its stored strokes. Finally it starts a background thread that
 * re-checks the chief on each pass and, while this user is chief, uploads the saved board as
 * Base64.
 */
using Common;
using ZaldaLor.Authority.Util;
using ZaldaLor.Impl.Util;
using ZaldaLor.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZaldaLor.Impl
{
	class AuthorityAdapter : IAuthorityAdapter
	{
		private string restURL = string.Empty;
		private Func<byte[]> onSaveFile = null;
		private GroupInfo groupInfoX = new GroupInfo();
		private LocalGroupInfo localGroupInfo = null;

		/// <summary>
		/// Obtained from WebLinkRestServicecs.GetInstance. SetClassService sets its Address, which
		/// Start requires to be non-blank.
		/// </summary>
		private ICourseManage restClient = WebLinkRestServicecs.GetInstance();
		private string courseId = string.Empty;
		private string userName = string.Empty;
		private Action<byte[]> onHistoryCanvsData = null;
		private Thread refreshInkCThread = null;
		private bool webServiceRunFlag = false;

		public void Start(string courseId, string userName, bool isTeacher)
		{
			// Without an address nothing is stored or started, so SetClassService has to be called
			// first.
			if (string.IsNullOrWhiteSpace(restClient.Address))
			{
				GlobalConst.LogError("AuthorityAdapter:Start restClient is not set address, so can't set chief");
				return;
			}
			this.courseId = courseId;
			this.userName = userName;
			System.Threading.Tasks.Task.Factory.StartNew(OnStart);
		}

		public void SetClassService(string url)
		{
			restClient.Address = url;
		}

		public void SetOnReDrawBoardData(Action<byte[]> callback)
		{
			onHistoryCanvsData = callback;
		}

		public void SetOnSaveBoardData(Func<byte[]> callback)
		{
			onSaveFile = callback;
		}

		private void OnStart()
		{
			if (null == restClient)
			{
				return;
			}
			// Retries every 5 seconds with no limit, so the task stays here until the service
			// answers true.
			bool connect = restClient.WebConnectStatus(GlobalConst.GroupName);;
			while (!connect)
			{
				Thread.Sleep(5000);
				connect = restClient.WebConnectStatus(GlobalConst.GroupName);
			}
			try
			{
				// Any exception from AfterConnect is logged and ends start-up, so the refresh
				// thread is then not started. This covers the group calls and the Base64 decode.
				AfterConnect();
			}
			catch (Exception ex)
			{
				GlobalConst.LogError(ex.ToString());
			}
		}

		private void AfterConnect()
		{
			groupInfoX = restClient.GetSingleGroup(courseId);

			// A null group means none exists yet for the course, so this user creates it and
			// becomes chief.
			if (null == groupInfoX)
			{
				//教师
				OnChief();
			}
			else
			{
				//非教师
				OnNotCheif();
			}
			StartRefreshThread();
		}

		/// <summary>
		/// 当前老师
		/// </summary>
		private void OnChief()
		{
			GlobalConst.LogDebug("User name :" + userName);
			localGroupInfo = new LocalGroupInfo();
			groupInfoX = restClient.CreatNewGroup(courseId, courseId, userName);
			if (groupInfoX != null)
			{
				localGroupInfo.code = groupInfoX.code;
				localGroupInfo.name = groupInfoX.name;
				localGroupInfo.userId = userName;
				localGroupInfo.isChiefUser = true;
			}
			else
			{
				GlobalConst.LogDebug("webService error, cannot creat new group to server!");
			}
		}

		//不是老师
		private void OnNotCheif()
		{
			string userList = groupInfoX.userIdList;
			localGroupInfo = new LocalGroupInfo();
			// The check matches the name only as a whole entry of the user list.
			if (!string.IsNullOrEmpty(userList) && ContainsUser(userList, userName))
			{
				GlobalConst.LogDebug("create group error! The user has already existed!");
			}
			else
			{
				GlobalConst.LogDebug("User name :" + userName);
				groupInfoX = restClient.AddComUserToGroup(courseId, userName);
				if (null == groupInfoX)
				{
					GlobalConst.LogDebug("webService error, cannot creat new user to group!");
					return;
				}
				
				localGroupInfo.code = groupInfoX.code;
				localGroupInfo.name = groupInfoX.name;
				localGroupInfo.userId = GlobalConst.UserName;
				localGroupInfo.isChiefUser = false;

				// History is fetched only when a redraw callback was set before this runs.
				if (null == onHistoryCanvsData)
				{
					return;
				}

				//获取历史数据
				string recordString = restClient.GetStrokeInfoFromGroup(localGroupInfo.code);
				if (string.IsNullOrEmpty(recordString))
				{
					return;
				}
                //解码
				byte[] tmpStr = System.Convert.FromBase64String(recordString);
				//执行回调重绘历史数据
				onHistoryCanvsData(tmpStr);
			}
		}

		/// <summary>
		/// Example: for the list "ann,bob" and the name "an", "an" is found at 0 but 'n' follows, a
		/// name character, so it does not match. "bob" at 4 has ',' before it and the end after it,
		/// so it matches. An empty name falls back to Contains, which returns true.
		/// </summary>
		private static bool ContainsUser(string list, string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return list.Contains(name);
			}
			int index = list.IndexOf(name, StringComparison.Ordinal);
			while (index >= 0)
			{
				int end = index + name.Length;
				if ((index == 0 || !IsNameChar(list[index - 1])) && (end == list.Length || !IsNameChar(list[end])))
				{
					return true;
				}
				index = list.IndexOf(name, index + 1, StringComparison.Ordinal);
			}
			return false;
		}

		private static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '-' || c == '@';
		}

        /// <summary>
        /// 开启刷新保存线程
        /// </summary> 
		private void StartRefreshThread()
		{
			webServiceRunFlag = true;
            //刷新保存线程
			refreshInkCThread = new Thread(new ParameterizedThreadStart(refreshInkCThreadProcess));
			refreshInkCThread.IsBackground = true;
			refreshInkCThread.Start();
		}

        /// <summary>
        /// 保存刷新线程执行任务
        /// </summary>
        /// <param name="obj"></param>
		private void refreshInkCThreadProcess(object obj)
		{
			// Runs until GlobalConst.runThreadFlag is cleared. It waits 5 seconds after a pass
			// that reached the save callback, 0.5 seconds when there was nothing to do, and 5
			// seconds after an exception.
			while (GlobalConst.runThreadFlag)
			{
				try
				{
					bool retVal = refreshInkCThreadProcess_i();
					if (retVal)
					{
                        //5s
						Thread.Sleep(1000 * 5);
					}
					else
					{
                        //sleep0.5s
						Thread.Sleep(500);
					}
				}
				catch
				{
					Thread.Sleep(1000 * 5);
				}
			}

		}

        /// <summary>
        /// 保存线程任务实现
        /// </summary>
        /// <returns></returns>
		private bool refreshInkCThreadProcess_i()
		{
			if (null == localGroupInfo)
			{
				return false;
			}
			if (null == onSaveFile)
			{
				return false;
			}
			// Chief status is read from the service on every pass, so a change of chief on the
			// server starts or stops uploads here.
			localGroupInfo.isChiefUser = IsTeacher;
			if (!localGroupInfo.isChiefUser)
			{
				return false;
			}
			//获取文件字符串
			byte[] result = onSaveFile();
			// A null save result still counts as a finished pass, so the thread then waits the
			// longer interval.
			if (null == result)
			{
				return true;
			}
			//编码并保存到服务器
			string base64Str = System.Convert.ToBase64String(result);
			restClient.UpdateStrokeInfoToGroup(localGroupInfo.code, localGroupInfo.userId, base64Str);
			base64Str = null;
			result = null;
			return true;
		}

		private bool IsTeacher
		{
			get
			{
				// Also replaces groupInfoX with the latest group from the service.
				groupInfoX = restClient.GetSingleGroup(this.courseId);
				if (null == localGroupInfo)
				{
					return false;
				}
				// When the service returns no group, the last known chief flag is kept.
				if (null == groupInfoX)
				{
					return localGroupInfo.isChiefUser;
				}
				if (localGroupInfo.userId == groupInfoX.chiefUserId)
				{
					return true;
				}
				return false;
			}
		}
	}
}
