/*
 * Holds one user's identity, login state and shop details behind get/set pairs, and answers
 * permission questions from the menu string. In that string the character at index n is '1' when
 * right n is granted; any other character, or an index past the end, means denied. The menu must
 * be set, through the full constructor or setMenu, before either rights check is called.
 */
using System;
namespace NorvoVia.Sdk.Model
{
	public class User
	{
		/// <summary>
		/// Values for userType; the User(string) constructor uses USER_TYPE_OPERATOR.
		/// </summary>
		public const int USER_TYPE_BOSS = 2;
		public const int USER_TYPE_MANAGER = 0;
		public const int USER_TYPE_OPERATOR = 1;
		public const int USER_TYPE_POS = 9;
		private const long serialVersionUID = 1L;
		/// <summary>
		/// Values held in status.
		/// </summary>
		public const int STATUS_LOGINED = 1;
		public const int STATUS_LOGOUT = 0;
		private string id;
		private int signing;
		private int userType;
		private string userName;
		private DateTime loginTime;
		private int status;
		private string login;
		private string shopUuid;
		private string wangdianUuid;
		private string pointId;
		private string posId;
		private string shopName;
		private string menu;
		private string shopNamePos;
		private string shopLogoUrl;
		/// <summary>
		/// The term argument is stored as the POS id.
		/// </summary>
		public User(string id, string login, string term, int type, string menu, int status, string name)
		{
			this.id = id;
			this.setLogin(login);
			this.posId = term;
			// Pads with nineteen '0' characters so rights just past the supplied flags read as
			// denied. For example, "101" becomes 22 characters, and hasRight(5) then reads '0'. A
			// null menu becomes the zeros alone.
			menu += "0000000000000000000";
			this.menu = menu;
			this.status = status;
			this.userType = type;
			this.userName = name;
		}
		public User()
		{
		}
		/// <summary>
		/// Sets the login equal to the user name and leaves menu null.
		/// </summary>
		public User(string userName)
		{
			this.setUserType(USER_TYPE_OPERATOR);
			this.setUserName(userName);
			this.setLogin(userName);
		}
		public bool hasRight(int right)
		{
			// The length test makes indexes beyond the menu return false instead of failing.
			return right < this.menu.Length && this.menu.ToCharArray()[right] == '1';
		}
		public string getShopNamePos()
		{
			return this.shopNamePos;
		}
		public void setShopNamePos(string shopNamePos)
		{
			this.shopNamePos = shopNamePos;
		}
		public bool hasBankCardRight()
		{
			// Checks indexes 50 through 61 inclusive (twelve flags) and returns true as soon as
			// any one of them is '1'. Indexes past the menu's end are skipped.
			for (int i = 50; i <= 61; i++)
			{
				if (i < this.menu.Length && this.menu.ToCharArray()[i] == '1')
				{
					return true;
				}
			}
			return false;
		}
		public string getId()
		{
			return this.id;
		}
		public void setId(string id)
		{
			this.id = id;
		}
		public int getUserType()
		{
			return this.userType;
		}
		public void setUserType(int userType)
		{
			this.userType = userType;
		}
		public string getUserName()
		{
			return this.userName;
		}
		public void setUserName(string userName)
		{
			this.userName = userName;
		}
		public DateTime getLoginTime()
		{
			return this.loginTime;
		}
		public void setLoginTime(DateTime loginTime)
		{
			this.loginTime = loginTime;
		}
		public string getWangdianUuid()
		{
			return this.wangdianUuid;
		}
		public void setWangdianUuid(string uuid)
		{
			this.wangdianUuid = uuid;
		}
		public string getShopUuid()
		{
			return this.shopUuid;
		}
		public void setShopUuid(string shopId)
		{
			this.shopUuid = shopId;
		}
		public string getPosId()
		{
			return this.posId;
		}
		public void setPosId(string posId)
		{
			this.posId = posId;
		}
		public string getPointId()
		{
			return this.pointId;
		}
		public void setPointId(string pointId)
		{
			this.pointId = pointId;
		}
		public int getStatus()
		{
			return this.status;
		}
		public void setStatus(int status)
		{
			this.status = status;
		}
		public string getShopName()
		{
			return this.shopName;
		}
		public void setShopName(string shopName)
		{
			this.shopName = shopName;
		}
		public string getMenu()
		{
			return this.menu;
		}
		public void setMenu(string menu)
		{
			this.menu = menu;
		}
		public string getLogin()
		{
			return this.login;
		}
		public void setLogin(string login)
		{
			this.login = login;
		}
		public int getSigning()
		{
			return this.signing;
		}
		public void setSigning(int signing)
		{
			this.signing = signing;
		}
		public string getShopLogoUrl()
		{
			return this.shopLogoUrl;
		}
		public void setShopLogoUrl(string shopLogoUrl)
		{
			this.shopLogoUrl = shopLogoUrl;
		}
	}
}
