using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Query
{
	/// <summary>
	/// Orientation du résultat d'une recherche dans le Framework.
	/// </summary>
	/// <remarks>Cette orienation de recherche est différent de l'orientation de navigation lors de recherche.
	/// En effet l'orientation de recherche est le sens de lecture du résultat d'une requête alors que l'orientation de navigation
	/// désigne l'interprétation relative du sens d'orientation de la requête pour l'interface graphique.</remarks>
    [Flags]
	public enum SearchOrientation
	{
		/// <summary>
		/// Orientation non spécifiée.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		Undefined = 0,
		/// <summary>
		/// Les textes sont lus de la gauche vers la droite.
		/// </summary>
		LeftToRight = 1,
		/// <summary>
		/// Les textes sont lus de la droite vers la gauche.
		/// </summary>
		RightToLeft = 2,
		/// <summary>
		/// Les textes sont lus du haut vers le bas.
		/// </summary>
		TopToBottom = 4,
		/// <summary>
		/// Les textes sont lus du bas vers le haut.
		/// </summary>
		BottomToTop = 8
	}
}
