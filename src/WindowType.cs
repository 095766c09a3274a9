namespace eBorne
{
    public enum WindowType
    {
        /// <summary>
        /// Interface afficheant un popup de message. Datas attendue : Message (string)
        /// </summary>
        Message = 0,

        /// <summary>
        /// Interface affichant une fenetre d information. Datas attendue : Message (string)
        /// </summary>
        Information = 1,

        Accueil = 2,
        Article = 3,
        ArticleNonTrouve = 4,
        Info=5,

        Client = 6,
        ClientNonTrouve = 7,
    };
}
