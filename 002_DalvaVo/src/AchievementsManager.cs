using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DalvaVo
{
	/// <summary>
	/// Helper class for unique code generation
	/// </summary>
	class MD5CryptoServiceProvider : MD5
	{
		/// <summary>
		/// The MD5 base class's ComputeHash feeds input to HashCore and reads the result from
		/// HashFinal, so all hashing work is delegated to this IncrementalHash.
		/// </summary>
		readonly IncrementalHash inner = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
		public MD5CryptoServiceProvider()
		{}
		/// <summary>
		/// Left empty because HashFinal already resets the inner hash, so the next ComputeHash
		/// starts fresh.
		/// </summary>
		public override void Initialize() { }
		protected override void HashCore(byte[] array, int ibStart, int cbSize) { inner.AppendData(array, ibStart, cbSize); }
		protected override byte[] HashFinal() { return inner.GetHashAndReset(); }
	}

    /// <summary>
    /// You can share this class between platforms for simple key generation by keeping the developerSecret
    /// safe. 
    /// Gamertag is emabled for Xlive
    /// </summary>
    public class UnlockCodeProvider
    {
       private  string gamerTag;
       private   string developerSecret;

       
       /// <summary>
       /// Sets up some initial values and sets Gamertag. For Xlive we will always use the Gamer Tag as part of the
       /// hash.
       /// </summary>
       /// <param name="developerSecret">The developer secret. This must be kept safe in the code.
       /// </param>
       /// <param name="gamerTag">This is the Gamertag of the player. It should be passed in on the Xlive.</param>
       public UnlockCodeProvider(string developerSecret, string gamerTag)
       {
         this.developerSecret = developerSecret;
         this.gamerTag = gamerTag;
       }
       /// <summary>
       /// Computes a unlock code for a given key.
       /// The generated code includes the Gamertag as a parameter to the hash. The hashed string is the
       /// user secret followed by the developer secret and the gamertag.
       /// </summary>
       /// <param name="userSecret">The player's secret key. It is
       /// important in your code to keep this consistent. It shouldn't be case sensitive so convert it to lower or upper case in code.
       /// This would be something the player could enter into a text box or place in a file supplied with your app. 
       /// </param>
       public string  ComputeCode(string userSecret)
       {
           // The order of the three parts fixes every code, so reordering them invalidates all
           // codes already issued.
           return HashString(userSecret + developerSecret + gamerTag);
       }

      
       /// <summary>
       /// Validates whether the code given for a specific secret key is valid.
       /// </summary>
       /// <param name="userSecret">The secret key that we will generate the code for.</param>
       /// <param name="codeToValidate">The code that we need to validate for the current gamertag and userSecret</param>
       public bool Validate(string userSecret, string codeToValidate)
       {
          // Without this check, a null userSecret would be concatenated as an empty string and
          // could still match.
          if (userSecret == null || codeToValidate == null)
             return false;

          string hashReturn = ComputeCode(userSecret);
          // The comparison ignores case because HashString emits upper-case hex, so a code typed
          // in lower case still validates.
          return codeToValidate.Equals(hashReturn, StringComparison.InvariantCultureIgnoreCase);
       }

       /// <summary>
       /// Simple hash generator for our codes
       /// </summary>
       /// <param name="str">string to be hashed</param>
       /// <returns>returns hex string value</returns>
       private string HashString(string str)
       {
          UTF8Encoding ue = new UTF8Encoding();
          byte[] bytes = ue.GetBytes(str);

          // A new instance on every call means no hash state is shared between codes.
          MD5 md5 = new MD5CryptoServiceProvider();
          byte[] hashBytes = md5.ComputeHash(bytes);

          return ByteArrayToHexString(hashBytes);
       }

       private string ByteArrayToHexString(byte[] barray)
       {
          StringBuilder sb = new StringBuilder();
          foreach (byte b in barray)
            sb.Append(b.ToString ("X2"));
          return sb.ToString();
       }
    }



    public class XBLIGProgress
    {
        public string gamertag { get; set; }
        public int starts { get; set; }
        public int kills { get; set; }
        public int deaths { get; set; }
        public int missions { get; set; }
        public int rank { get; set; }
        public int ships { get; set; }
        public int arenas { get; set; }
    }

    public class XBLIGAchievement
    {
        public int countToUnlock { get; set; }
        public bool isUnlocked { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The achivement event arg
    /// </summary>
    public class AchievementEventArg : EventArgs
    {
        //Achivement value
        public XBLIGAchievement Data;

        //Constructor
        public AchievementEventArg(XBLIGAchievement e)
        {
            Data = e;
        }
    }
}
