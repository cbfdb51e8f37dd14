namespace ZaldaLor.Impl.Util
{
    /// <summary>
    /// The group as this user joined it.
    /// </summary>
    class LocalGroupInfo
    {
        public string code;
        public string name;
        public string userId;
        public bool isChiefUser;
    }
}
