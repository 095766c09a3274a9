using System;
using System.Data;
using System.Text;
using CookComputing.XmlRpc;

namespace eBorne.WebService.Interfaces
{
    interface IBrideZa : IXmlRpcProxy
    {
        /// <summary>
        /// Appel de la methode mg.version
        /// </summary>
        /// <param name="user">utilisateur</param>
        /// <param name="encryptedPassword">mot de passe</param>
        /// <returns>la version du serveur</returns>
        [XmlRpcMethod("mg.version")]
        String getVersion(String user, String encryptedPassword);

        /// <summary>
        /// Appel de la methode init.pda
        /// </summary>
        /// <param name="user">utilisateur</param>
        /// <param name="encryptedPassword">mot de passe</param>
        /// <param name="id">id du poste</param>
        /// <param name="module">module</param>
        /// <returns>implantation du wrh</returns>
        [XmlRpcMethod("init.pda")]
        String InitPda(String user, String encryptedPassword, Int32 id, Int32 module);

        /// <summary>
        /// Exécution d'une macro.
        /// </summary>
        /// <param name="user">identifiant de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="macro">macro à exécuter</param>
        /// <returns>Le résultat sous forme de caractères</returns>
        [XmlRpcMethod("macro.run")]
        String macroRun(String user, String encryptedPassword, byte[] macro);

        /// <summary>
        /// Exécution d'une macro.
        /// </summary>
        /// <param name="user">identifiant de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="macro">macro à exécuter</param>
        /// <param name="fileName">nom du fichier contenant le résultat de l'exécution</param>
        /// <param name="file">contenu du fichier</param>
        /// <returns>Le résultat sous forme de caractères</returns>
        [XmlRpcMethod("macro.run")]
        String macroRunFile(String user, String encryptedPassword, byte[] macro, byte[] fileName, byte[] file);

        /// <summary>
        /// Liste des Commandes en cours
        /// </summary>
        /// <param name="user">utilisateur</param>
        /// <param name="encryptedPassword">mot de passe</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        /// la raison de la bataille
        /// la société dont la pièce fait partie.
        /// le type de séparateur des enregistrements.
        /// le type de séparateur des champs.
        /// le type de séparateur des identifiants de calcul
        /// le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        /// le chemin et le nom de l'image à imprimer.</param>
        /// <param name="typePiece">Type(s) de pièces à retourner. Par défaut il retoune les bons de commandes</param>
        /// <param name="filtre">Filtre, condition de sélection des pièces.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_FILEO_BJECT, s'il faut retouner l'instance de l'objet</param>
        /// <returns>Le code d'erreur, le nom du fichier local de retour ou de l'instance de l'objet d'erreur.</returns>
        [XmlRpcMethod("piece.list")]
        String getListCde(String user, String encryptedPassword, String parametres, byte[] typePiece, String filtre, byte[] returnedType);

        [XmlRpcMethod("executant.read")]
        String getExecutant(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 position, Int32 nbExecutants, byte[] filtre, byte[] returnedType);


        /// <summary>
        /// appel de la methode piece.read
        /// lit une seule pièce au format texte.
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        /// la raison de la bataille
        /// la société dont la pièce fait partie.
        /// le type de séparateur des enregistrements.
        /// le type de séparateur des champs.
        /// le type de séparateur des identifiants de calcul
        /// le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        /// le chemin et le nom de l'image à imprimer.</param>
        /// <param name="typePiece">Type de la pièce</param>
        /// <param name="numPiece">Numéro de la pièce</param>
        /// <param name="datePiece">Date de la pièce</param>
        /// <param name="champsPieceRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet PIECE_ENTETE_RETOUR.</param>
        /// <param name="champsLigneRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet PIECE_LIGNE_RETOUR.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_OBJECT, s'il faut retouner l'instance de l'objet</param>
        /// <returns>Le résultat sous forme de caractères</returns>
        [XmlRpcMethod("piece.read")]
        String getPiece(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] numPiece, byte[] datePiece, byte[] champsPieceRetour, byte[] champsLigneRetour, byte[] returnedType);

        /// <summary>
        /// appel de la methode piece.write
        /// Ecriture d'une pièce
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        /// la raison de la bataille
        /// la société dont la pièce fait partie.
        /// le type de séparateur des enregistrements.
        /// le type de séparateur des champs.
        /// le type de séparateur des identifiants de calcul
        /// le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        /// le chemin et le nom de l'image à imprimer.</param>
        /// <param name="typePiece">Type de la pièce</param>
        /// <param name="numPiece">Numéro de la pièce</param>
        /// <param name="datePiece">Date de la pièce</param>
        /// <param name="champsPieceRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet PIECE_ENTETE_RETOUR.</param>
        /// <param name="champsLigneRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet PIECE_LIGNE_RETOUR.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_OBJECT, s'il faut retouner l'instance de l'objet</param>
        /// <param name="formatDataPiece">Le format des données pour l'objet PIECE_ENTETE.</param>
        /// <param name="dataPiece">Les données pour l'objet PIECE_ENTETE.</param>
        /// <param name="formatDataLigne">Le format des données pour les objets PIECE_LIGNE.</param>
        /// <param name="dataLignes">Les données pour les objets PIECE_LIGNE.</param>
        /// <returns>Le code erreur suivi du résultat</returns>
        [XmlRpcMethod("piece.write")]
        String setPiece(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] numPiece, byte[] datePiece, byte[] champsPieceRetour, byte[] champsLigneRetour, byte[] returnedType, byte[] formatDataPiece, byte[] dataPiece, byte[] formatDataLigne, byte[] dataLignes);

        /// <summary>
        /// récupération de la structure des étiquettes
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="xml">true</param>
        /// <returns>La structure des étiquettes BrideZa</returns>
        [XmlRpcMethod("mg.labels")]
        XmlRpcStruct mgLabels(String user, String encryptedPassword, Boolean xml);

        /// <summary>
        /// appel de la methode article.read
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        ///- la raison de la bataille
        ///- la société dont la pièce fait partie.
        ///- le type de séparateur des enregistrements.
        ///- le type de séparateur des champs.
        ///- le type de séparateur des identifiants de calcul
        ///- le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        ///- le chemin et le nom de l'image à imprimer.</param>
        /// <param name="champsRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet CLIENT_RETOUR.</param>
        /// <param name="debutRecherche">Position dans l'index du premier élément à retourner.</param>
        /// <param name="nbElements">Nombre d'éléments à retourner dans l'index.</param>
        /// <param name="filtre">Filtre, condition de sélection des articles.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_OBJECT, s'il faut retouner l'instance de l'objet</param>
        /// <returns>Le résultat sous forme de caractères</returns>
        [XmlRpcMethod("article.read")]
        String articleRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType);

        /// <summary>
        /// Lit un index de clients.
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        ///- la raison de la bataille
        ///- la société dont la pièce fait partie.
        ///- le type de séparateur des enregistrements.
        ///- le type de séparateur des champs.
        ///- le type de séparateur des identifiants de calcul
        ///- le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        ///- le chemin et le nom de l'image à imprimer.</param>
        /// <param name="champsRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet CLIENT_RETOUR.</param>
        /// <param name="debutRecherche">Position dans l'index du premier élément à retourner.</param>
        /// <param name="nbElements">Nombre d'éléments à retourner dans l'index.</param>
        /// <param name="filtre">Filtre, condition de sélection des clients.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_OBJECT, s'il faut retouner l'instance de l'objet</param>
        /// <returns>Le résultat sous forme de caractères</returns>
        [XmlRpcMethod("client.read")]
        String clientRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType);

        /// <summary>
        /// Lit un index de fournisseurs.
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        ///- la raison de la bataille
        ///- la société dont la pièce fait partie.
        ///- le type de séparateur des enregistrements.
        ///- le type de séparateur des champs.
        ///- le type de séparateur des identifiants de calcul
        ///- le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        ///- le chemin et le nom de l'image à imprimer.</param>
        /// <param name="champsRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet CLIENT_RETOUR.</param>
        /// <param name="debutRecherche">Position dans l'index du premier élément à retourner.</param>
        /// <param name="nbElements">Nombre d'éléments à retourner dans l'index.</param>
        /// <param name="filtre">Filtre, condition de sélection des fournisseurs.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_OBJECT, s'il faut retouner l'instance de l'objet</param>
        /// <returns>Le résultat sous forme de caractères</returns>
        [XmlRpcMethod("fournisseur.read")]
        String fournisseurRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType);


        /// <summary>
        /// Ecrit les informations d'un client
        /// </summary>
        /// <param name="user">nom de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="encryptedPassword">mot de passe de l'utilisateur pour la connexion au progiciel</param>
        /// <param name="parametres">Un ensemble de paramètres concaténé en XML :
        ///- la raison de la bataille
        ///- la société dont la pièce fait partie.
        ///- le type de séparateur des enregistrements.
        ///- le type de séparateur des champs.
        ///- le type de séparateur des identifiants de calcul
        ///- le type de séparateur des isoler des identifiants des résultats dans un enregistrement.
        ///- le chemin et le nom de l'image à imprimer.</param>
        /// <param name="champsRetour">Une chaine de caractère contenant la liste des champs retournés dans l'objet CLIENT_RETOUR.</param>
        /// <param name="returnedType">Type de données retourné. Ce paramètre peut prendre les valeurs suivantes:
        /// MG_SERVER_RETURNED_TYPE_STRING, MG_SERVER_RETURNED_TYPE_FILE s'il faut retouré le nom du fichier local de retour
        /// MG_SERVER_RETURNED_TYPE_OBJECT, s'il faut retouner l'instance de l'objet</param>
        /// <param name="formatDonnees">Le format des données.</param>
        /// <param name="donnees">Les données.</param>
        /// <returns>Le code erreur suivi du résultat</returns>
        [XmlRpcMethod("client.write")]
        String setClient(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, byte[] returnedType, byte[] formatDonnees, byte[] donnees);

    }

    /// <summary>
    /// Client de la methode macro.run
    /// </summary>
    class macro_run : XmlRpcClientProtocol
    {
        [XmlRpcMethod("macro.run")]
        public String macroRun(String user, String encryptedPassword, byte[] macro)
        {
            return (String)Invoke("macroRun", new Object[] { user, encryptedPassword, macro });
        }

        public macro_run()
        {
        }
    }

    /// <summary>
    /// Client de la methode macro.run avec fichier
    /// </summary>
    class macro_run_file : XmlRpcClientProtocol
    {
        [XmlRpcMethod("macro.run")]
        public byte[] macroRunFile(String user, String encryptedPassword, byte[] macro, byte[] fileName, byte[] file)
        {
            return (byte[])Invoke("macroRunFile", new Object[] { user, encryptedPassword, macro, fileName, file });
        }

        public macro_run_file()
        {
        }
    }

    /// <summary>
    /// Client de la methode piece.list
    /// </summary>
    class piecelist : XmlRpcClientProtocol
    {
        [XmlRpcMethod("piece.list")]
        public byte[] getListCde(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, String filtre, byte[] type)
        {
            return (byte[])Invoke("getListCde", new Object[] { user, encryptedPassword, parametres, typePiece, filtre, type });
        }

        public IAsyncResult BeginListCde(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, String filtre, byte[] type, AsyncCallback callback, Object state)
        {
            return BeginInvoke("getListCde", new Object[] { user, encryptedPassword, parametres, typePiece, filtre, type }, this, callback, state);
        }

        public byte[] EndListCde(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        public piecelist()
        {
        }
    }

    /// <summary>
    /// Client de la methode executant.read
    /// </summary>
    class executantRead : XmlRpcClientProtocol
    {
        [XmlRpcMethod("executant.read")]
        public byte[] getExecutant(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 position, Int32 nbExecutants, byte[] filtre, byte[] returnedType)
        {
            return (byte[])Invoke("getExecutant", new Object[] { user, encryptedPassword, parametres, champsRetour, position, nbExecutants, filtre, returnedType });
        }

        public IAsyncResult BeginGetExecutant(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 position, Int32 nbExecutants, byte[] filtre, byte[] returnedType, AsyncCallback callback, Object state)
        {
            return BeginInvoke("getExecutant", new Object[] { user, encryptedPassword, parametres, champsRetour, position, nbExecutants, filtre, returnedType }, this, callback, state);
        }

        public byte[] EndGetExecutant(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        public executantRead()
        {
        }
    }

    /// <summary>
    /// Client de la methode piece.read
    /// </summary>
    class pieceRead : XmlRpcClientProtocol
    {
        [XmlRpcMethod("piece.read")]
        public byte[] getPiece(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] numPiece, byte[] datePiece, byte[] champsPieceRetour, byte[] champsLigneRetour, byte[] returnedType)
        {
            return (byte[])Invoke("getPiece", new Object[] { user, encryptedPassword, parametres, typePiece, numPiece, datePiece, champsPieceRetour, champsLigneRetour, returnedType });
        }

        public IAsyncResult BeginGetPiece(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] numPiece, byte[] datePiece, byte[] champsPieceRetour, byte[] champsLigneRetour, byte[] returnedType, AsyncCallback callback, Object state)
        {
            return BeginInvoke("getPiece", new Object[] { user, encryptedPassword, parametres, typePiece, numPiece, datePiece, champsPieceRetour, champsLigneRetour, returnedType }, this, callback, state);
        }

        public byte[] EndGetPiece(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        public pieceRead()
        {
        }
    }

    /// <summary>
    /// Client de la methode piece.write
    /// </summary>
    class pieceWrite : XmlRpcClientProtocol
    {
        [XmlRpcMethod("piece.write")]
        public byte[] setPiece(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] numPiece, byte[] datePiece, byte[] champsPieceRetour, byte[] champsLigneRetour, byte[] returnedType, byte[] formatDataPiece, byte[] dataPiece, byte[] formatDataLigne, byte[] dataLignes)
        {
            return (byte[])Invoke("setPiece", new Object[] { user, encryptedPassword, parametres, typePiece, numPiece, datePiece, champsPieceRetour, champsLigneRetour, returnedType, formatDataPiece, dataPiece, formatDataLigne, dataLignes });
        }

        public pieceWrite()
        {
        }
    }

    /// <summary>
    /// Client de la methode piece.echeance
    /// </summary>
    class pieceEcheance : XmlRpcClientProtocol
    {
        [XmlRpcMethod("piece.echeance")]
        public byte[] methodEcheance(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] filtre, byte[] typeResultat, byte[] action)
        {
            return (byte[])Invoke("methodEcheance", new Object[] { user, encryptedPassword, parametres, typePiece, filtre, typeResultat, action });
        }

        public IAsyncResult BeginPieceEcheance(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] filtre, byte[] typeResultat, byte[] action, AsyncCallback callback, Object state)
        {
            return BeginInvoke("methodEcheance", new Object[] { user, encryptedPassword, parametres, typePiece, filtre, typeResultat, action }, this, callback, state);
        }

        public byte[] EndPieceEcheance(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        public pieceEcheance()
        {
        }
    }

    /// <summary>
    /// Client de la methode journal.read
    /// </summary>
    class journalRead : XmlRpcClientProtocol
    {
        [XmlRpcMethod("journal.read")]
        public byte[] JournalRead(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] typeElement, byte[] filtre, byte[] typeResultat, byte[] fichierEdition)
        {
            return (byte[])Invoke("JournalRead", new Object[] { user, encryptedPassword, parametres, typePiece, typeElement, filtre, typeResultat, fichierEdition });
        }

        public IAsyncResult BeginJournalRead(String user, String encryptedPassword, byte[] parametres, byte[] typePiece, byte[] typeElement, byte[] filtre, byte[] typeResultat, byte[] fichierEdition, AsyncCallback callback, Object state)
        {
            return BeginInvoke("JournalRead", new Object[] { user, encryptedPassword, parametres, typePiece, typeElement, filtre, typeResultat, fichierEdition }, this, callback, state);
        }

        public byte[] EndJournalRead(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        public journalRead()
        {
        }
    }

    /// <summary>
    /// Client de la methode file.send
    /// </summary>
    class fileSend : XmlRpcClientProtocol
    {
        [XmlRpcMethod("file.send")]
        public Int32 FileSend(String user, String encryptedPassword, byte[] nom, byte[] data, Int32 remplacer)
        {
            return (Int32)Invoke("FileSend", new Object[] { user, encryptedPassword, nom, data, remplacer });
        }

        public IAsyncResult BeginFileSend(String user, String encryptedPassword, byte[] nom, byte[] data, Int32 remplacer, AsyncCallback callback, Object state)
        {
            return BeginInvoke("FileSend", new Object[] { user, encryptedPassword, nom, data, remplacer }, this, callback, state);
        }

        public Int32 EndFileSend(IAsyncResult asr)
        {
            try
            {
                return (Int32)EndInvoke(asr);
            }
            catch
            {
                return 2;
            }
        }

        public fileSend()
        {
        }
    }

    /// <summary>
    /// Client des methodes file.get, mg.labels, article.read, client.read et fournisseur.read
    /// </summary>
    class methodHandle : XmlRpcClientProtocol
    {
        [XmlRpcMethod("file.get")]
        public byte[] getFile(String user, String encryptedpassword, byte[] name)
        {
            return (byte[])Invoke("getFile", new Object[] { user, encryptedpassword, name });
        }

        [XmlRpcBegin("file.get")]
        public IAsyncResult BeginGetFile(String user, String encryptedPassword, byte[] name, AsyncCallback callback, Object state)
        {
            return BeginInvoke("getFile", new Object[] { user, encryptedPassword, name }, this, callback, state);
        }

        [XmlRpcEnd("file.get")]
        public byte[] EndGetFile(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch
            {
                return null;
            }
        }

        [XmlRpcMethod("mg.labels")]
        public XmlRpcStruct mgLabels(String user, String encryptedPassword, Boolean xml)
        {
            return (XmlRpcStruct)Invoke("mgLabels", new Object[] { user, encryptedPassword, xml });
        }

        [XmlRpcMethod("article.read")]
        public byte[] articleRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType)
        {
            return (byte[])Invoke("articleRead", new Object[] { user, encryptedPassword, parametres, champsRetour, debutRecherche, nbElements, filtre, returnedType });
        }

        [XmlRpcBegin("article.read")]
        public IAsyncResult BeginArticleRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType, AsyncCallback callback, Object state)
        {
            methodName = "article.read";
            return BeginInvoke("articleRead", new Object[] { user, encryptedPassword, parametres, champsRetour, debutRecherche, nbElements, filtre, returnedType }, this, callback, state);
        }

        [XmlRpcEnd("article.read")]
        public byte[] EndArticleRead(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        [XmlRpcMethod("client.read")]
        public byte[] clientRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType)
        {
            return (byte[])Invoke("clientRead", new Object[] { user, encryptedPassword, parametres, champsRetour, debutRecherche, nbElements, filtre, returnedType });
        }

        [XmlRpcBegin("client.read")]
        public IAsyncResult BeginClientRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType, AsyncCallback callback, Object state)
        {
            methodName = "client.read";
            return BeginInvoke("clientRead", new Object[] { user, encryptedPassword, parametres, champsRetour, debutRecherche, nbElements, filtre, returnedType }, this, callback, state);
        }

        [XmlRpcEnd("client.read")]
        public byte[] EndClientRead(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        [XmlRpcMethod("fournisseur.read")]
        public byte[] fournisseurRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType)
        {
            return (byte[])Invoke("fournisseurRead", new Object[] { user, encryptedPassword, parametres, champsRetour, debutRecherche, nbElements, filtre, returnedType });
        }

        [XmlRpcBegin("fournisseur.read")]
        public IAsyncResult BeginFournisseurRead(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, Int32 debutRecherche, Int32 nbElements, byte[] filtre, byte[] returnedType, AsyncCallback callback, Object state)
        {
            methodName = "fournisseur.read";
            return BeginInvoke("fournisseurRead", new Object[] { user, encryptedPassword, parametres, champsRetour, debutRecherche, nbElements, filtre, returnedType }, this, callback, state);
        }

        [XmlRpcEnd("fournisseur.read")]
        public byte[] EndFournisseurRead(IAsyncResult asr)
        {
            try
            {
                return (byte[])EndInvoke(asr);
            }
            catch (Exception e)
            {
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }

        public String methodName = "";
        public String tag = "";

        public methodHandle()
        {
        }
    }

    /// <summary>
    /// Client de la methode client.write
    /// </summary>
    class clientWrite : XmlRpcClientProtocol
    {
        [XmlRpcMethod("client.write")]
        public byte[] setClient(String user, String encryptedPassword, byte[] parametres, byte[] champsRetour, byte[] returnedType, byte[] formatDonnees, byte[] donnees)
        {
            return (byte[])Invoke("setClient", new Object[] { user, encryptedPassword, parametres, champsRetour, returnedType, formatDonnees, donnees });
        }

        public clientWrite()
        {
        }
    }
}
