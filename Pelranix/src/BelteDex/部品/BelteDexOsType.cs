namespace BelteDex.部品 {
	using System;

	/// <summary>
	/// Maps Environment.OSVersion to internal constants whose numbers do not follow release order;
	/// only the Vista and Seven values are compared by size.
	/// </summary>
	internal class BelteDexOsType {
	  //OSタイプ定数
	  private const int WINTYPENOTYET = 0;
	  private const int WIN98 = 1;
	  private const int WIN95 = 5;
	  private const int WINMe = 6;
	  private const int WIN2000 = 2;
	  private const int WINNT = 7;
	  private const int WINXP = 3;
	  private const int WINUNSUP = 4;
	  private const int WINVISTA = 10;
	  private const int WINSEVEN = 11;

	  private int ostype;

      // ---- Constructor ---- //

      /// <summary>
      /// コンストラクタです。
      /// </summary>
      public BelteDexOsType() {
	    // OS種別を取得してインスタンス変数にセットします。
	    this.ostype = PelranixGetOsType();
      }

	  public bool IsBeforeVista(){
		// Unknown systems get WINUNSUP (4), which is below WINVISTA, so they count as before
		// Vista.
		if (ostype < WINVISTA){
			return true;
		}

		return false;
	}

      /// <summary>
      /// Vista以降か否かを評価します。
      /// </summary>
      public bool IsAfterVista() {
	    if (ostype  >= WINVISTA) {
		    return true;
	    }

	    return false;
      }

      /// <summary>
      /// OSの種類を取得します。
      /// </summary>
      private int PelranixGetOsType() {
	    // OS情報を取得します。
	    OperatingSystem OSInfo = System.Environment.OSVersion;

	    // OS種別
	    switch(OSInfo.Platform){
  	      case PlatformID.Win32Windows:    // Windows95 or 98
	          if (OSInfo.Version.Major >= 4){
		          // バージョン情報をチェック
		          int minor = OSInfo.Version.Minor;
		          switch (minor){
			          case 0:          // Windows95
			             return WIN95;
			          case 10:         // Windows98
			             return WIN98;
			          case 90:         // WindowsMe
			             return WINMe;
			          default :        // 正直、そんな細かくチェックしていないし
				         return WINUNSUP; //                ⇒ 関係ないか…
		          }
	          }
	          break;
	      case PlatformID.Win32NT:  // WindowsNT 3.51,WindowsNT4.0 or Windows2000
	          int major = OSInfo.Version.Major;
	          switch (major) {
		          case 3:		// WindowsNT 3.51
					switch( OSInfo.Version.Minor ){
					   case 0:
						   return WINNT;
					   case 1:
						   return WINNT;
                       case 5:
                         return WINNT;
                       case 51:
                         return WINNT;
                    }
              		break;
			      case 4:       // WindowsNT 4.0
			          if (OSInfo.Version.Minor == 0){
					      // バージョン情報をチェック（とくに必要ないかな）
					      return WINNT;
			          }
			          break;
			      case 5:      // Windows2000 or WindowsXP
			          //バージョン情報をチェック
			          if (OSInfo.Version.Minor == 0){
				          return WIN2000;
			          }
			          if (OSInfo.Version.Minor == 1){
				         return WINXP;
			          }
			          break;
			        // 6.1 and later count as Seven: Windows 8 and later report 6.2 or 6.3 to a
			        // program without a compatibility manifest, as this one is.
			        case 6:      // Windows Vista or Window7
			          if (OSInfo.Version.Minor == 0){
				          return WINVISTA;
			          }
			          if (OSInfo.Version.Minor >= 1){
				         return WINSEVEN;
			          }
			          break;			    
		      }
	          break;
  	        default :             // Win32s らしきやつ
		      return WINUNSUP;
		}
	  return WINUNSUP;
      }
	}
}
