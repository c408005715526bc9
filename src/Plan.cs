/*
 * Lays randomly chosen sprite prefabs side by side inside the layer's child container and keeps
 * the strip endless as that container moves left. OnPrepareLevel measures one element, clears old
 * children and covers twice the screen width. Update then adds an element on the right and
 * destroys the leftmost each time the container passes another element width. New elements can
 * advance the stage, so later positions draw from later sprite sets.
 */
using System;
using UnityEngine;

public class Plan : LevelComponent {
    public PlanStage[] Stages = new PlanStage[1];

    public float HACK_offset;

    int _actualStage;

    float _planLeftBound;
    float _containerPositionToGenerateNewGraphic;
    float _positionOfNewElement;
    float _singleElementWidth;
    GameObject _planGraphicsContainer;

    bool _generatePlans;

    void Update() {
        if(_generatePlans) {
            GenerateNewElementIfNeeded();
        }
    }

    protected override void OnPrepareLevel() {
        _planGraphicsContainer = transform.GetChild(0).gameObject;
        _actualStage = 0;

        // Every prefab of every stage is placed using this one width, taken from the first sprite
        // of the first stage.
        _singleElementWidth = (float)Math.Round(Stages[0].Sprites[0].GetComponentInChildren<SpriteRenderer>().bounds.size.x, 3);
        _planLeftBound = (float)Math.Round(Camera.main.ViewportToWorldPoint(Vector3.zero).x, 3) - 9.5f;
        _positionOfNewElement = (float)Math.Round(_planLeftBound + _singleElementWidth / 2, 3);
        if(_planGraphicsContainer.transform.childCount != 0) {
            for(int i = 0; i < _planGraphicsContainer.transform.childCount; i++) {
                Destroy(_planGraphicsContainer.transform.GetChild(i).gameObject);
            }
        }

        GenerateElementsToFillScreen();

        // The threshold starts at zero, so with width 10 the first swap happens once the container
        // reaches -10, then -20, and so on.
        _containerPositionToGenerateNewGraphic -= _singleElementWidth;

        _generatePlans = true;
    }

    void GenerateElementsToFillScreen() {
        Vector3 left = Camera.main.ViewportToWorldPoint(Vector3.zero);
        Vector3 right = Camera.main.ViewportToWorldPoint(Vector3.one);
        float screenWidth = (float)Math.Round((right.x - left.x) * 2);
        // Example: a view from -9 to 9 gives 36, and width 10 gives ceil(3.6) + 1 = 5 elements.
        int elementsNumber = Mathf.CeilToInt(screenWidth / _singleElementWidth) + 1;
        if(elementsNumber == 1) {
            elementsNumber = 2;
        }
        for(int i = 0; i < elementsNumber; i++) {
            GenerateNewElement();
        }
    }

    void GenerateNewElementIfNeeded() {
        if( _planGraphicsContainer.transform.localPosition.x <= _containerPositionToGenerateNewGraphic ) {
            GenerateNewElement();
            _containerPositionToGenerateNewGraphic -= _singleElementWidth;
            DestroyFirstElement();
        }
    }

    void DestroyFirstElement() {
        Destroy(_planGraphicsContainer.transform.GetChild(0).gameObject);
    }

    void GenerateNewElement() {
        GameObject newElementPrefab = Stages[_actualStage].Sprites.RandomElement();
        GameObject newElement = Instantiate(newElementPrefab, _planGraphicsContainer.transform);
        newElement.transform.localPosition = new Vector3(_positionOfNewElement, 0);
        newElement.transform.localScale = Vector3.one;
        // Positions are in container local space, so spacing holds while the container moves.
        _positionOfNewElement += _singleElementWidth + HACK_offset;

        // At most one stage step per element: the next stage begins once the next slot lies past
        // its StageStartPosition.
        if(Stages.Length > _actualStage + 1 && Stages[_actualStage+1].StageStartPosition < _positionOfNewElement) {
            _actualStage++;
        }
    }
}
