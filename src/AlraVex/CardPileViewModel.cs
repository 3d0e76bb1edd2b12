using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// The view of one pile: it keeps its card views in pile order under its container and lays
	/// them out through its pile type's behaviour (tableau and moving piles fan down, the others
	/// stack). Tableau piles fit within maxHeightForTableau when it is set. Pile views are pooled.
	/// </summary>
	public class CardPileViewModel : MHBehaviour, IPoolRelease
	{
		public Transform container;
		public GameObject highlight;
		public float maxHeightForTableau;
		// Off while the views are built after the deal, so each pile is laid out once.
		public bool canArrangeCards;

		protected CardPileModel model;
		protected List<CardViewModel> views = new List<CardViewModel>();
		protected ICardPileViewBehaviour viewBehaviour;

		public void AttachModel(CardPileModel model)
		{
			this.model = model;
			if (container == null)
			{
				container = transform;
			}
			gameObject.name = "Pile " + model.pileType;
			if (model.pileType == CardPileType.Pile && maxHeightForTableau > 0)
				viewBehaviour = new CardPileViewBehaviourPileDynamic(views, this, maxHeightForTableau);
			else if (model.pileType == CardPileType.Pile || model.pileType == CardPileType.Moving)
				viewBehaviour = new CardPileViewBehaviourPile(views, this);
			else
				viewBehaviour = new CardPileViewBehaviourDeck(views, this);
		}

		public CardPileModel GetModel()
		{
			return model;
		}

		/// <summary>
		/// The view goes on top of the pile where it stands; the layout then moves it into place.
		/// </summary>
		public void AddCardView(CardViewModel view)
		{
			views.Add(view);
			view.transform.SetParent(container, true);
			ArrangeCardViews();
		}

		public void AddCardViews(List<CardViewModel> added)
		{
			foreach (CardViewModel view in added)
			{
				views.Add(view);
				view.transform.SetParent(container, true);
			}
			ArrangeCardViews();
		}

		public void RemoveCardViews(List<CardViewModel> removed)
		{
			foreach (CardViewModel view in removed)
			{
				views.Remove(view);
			}
			ArrangeCardViews();
		}

		public void ArrangeCardViews()
		{
			if (canArrangeCards)
			{
				viewBehaviour.ArrangeCardViews();
			}
		}

		public void ForceArrangeCards()
		{
			viewBehaviour.ArrangeCardViews();
		}

		public int GetCardViewCount()
		{
			return views.Count;
		}

		public CardViewModel GetLastCardView()
		{
			return views.Count > 0 ? views[views.Count - 1] : null;
		}

		public List<CardViewModel> GetAllCardViews()
		{
			return new List<CardViewModel>(views);
		}

		/// <summary>
		/// Where, in the world, a card added now would lie.
		/// </summary>
		public Vector3 GetNextVisibleCardPosition()
		{
			return container.TransformPoint(viewBehaviour.GetNextVisibleCardLocalPosition());
		}

		private void Update()
		{
			if (model != null && highlight != null)
			{
				highlight.SetActive(model.highlight == PileHighlight.HIGHLIGHTED);
			}
		}

		public void ReleaseObject()
		{
			if (viewBehaviour != null)
			{
				viewBehaviour.Reset();
				viewBehaviour = null;
			}
			views = new List<CardViewModel>();
			model = null;
			canArrangeCards = false;
			PoolManager.ReleaseObject(gameObject);
		}
	}
}
