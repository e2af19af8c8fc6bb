// PvPAICtrl 이 using 하는 이름공간. 속성 정의(ElementDefine, ElementType)는 HitPoint, MonsterBase 가
// using 없이 쓰므로 전역에 있다.
namespace AppDefine { }
